// A working replacement for MonoMod's IL hooks, on a Harmony transpiler.
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour
{
    public sealed class ILHook
    {
        private static readonly Dictionary<MethodBase, ILContext.Manipulator> manipulators = [];

        public ILHook(MethodBase method, ILContext.Manipulator manipulator)
        {
            // Hooking the same method again replaces its manipulator here, while MonoMod keeps
            // each hook.
            manipulators[method] = manipulator;
            new Harmony(nameof(ILHook)).Patch(method, transpiler: new(typeof(ILHook), nameof(Transpiler)));
        }

        private static List<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, ILGenerator generator, MethodBase original)
        {
            ILContext context = new([.. instructions], generator);
            manipulators[original](context);
            return context.Instructions;
        }
    }
}

namespace MonoMod.Cil
{
    public sealed record ILContext(List<CodeInstruction> Instructions, ILGenerator Generator)
    {
        public delegate void Manipulator(ILContext il);
    }

    public sealed record ILLabel(Label Target);

    public sealed class ILCursor(ILContext context)
    {
        public int Index { get; set; }

        public ILLabel DefineLabel() => new(context.Generator.DefineLabel());

        public void MarkLabel(ILLabel label) => context.Instructions[Index].labels.Add(label.Target);

        // Inserts the System.Reflection.Emit opcode of the same name.
        public void Emit(Mono.Cecil.Cil.OpCode opcode, object operand) => context.Instructions.Insert(Index++,
            new((OpCode)typeof(OpCodes).GetField(opcode.Code.ToString())!.GetValue(null)!, operand is ILLabel label ? label.Target : operand));

        public void Emit<T>(Mono.Cecil.Cil.OpCode opcode, string fieldName) => Emit(opcode, AccessTools.Field(typeof(T), fieldName));

        /// <summary>
        /// A missing match sets Index to -1 here, unlike MonoMod's GotoNext, which throws.
        /// </summary>
        public void GotoNext(Predicate<CodeInstruction> predicate) => Index = context.Instructions.FindIndex(Index, predicate);
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdflda<T>(this CodeInstruction instruction, string name) =>
            instruction.LoadsField(AccessTools.Field(typeof(T), name), byAddress: true);
    }
}
