// Stand-in for the hook generator's On. and IL. events and for MonoMod.Cil. An On. event chains its
// handlers around the stand-in game method, the last one added outermost, so orig first reaches the
// method itself. An IL. event hands its manipulators to Lib.Harmony, which rewrites the method at
// once; ILContext and ILCursor work over Harmony's instructions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil.Cil;
using MonoMod.Cil;
#if NET
using HarmonyLib;
#endif

namespace On {
    static class HookChain {
        internal static TOrig Wrap<THook, TOrig>(THook hooks, TOrig method, Func<THook, TOrig, TOrig> wrap) where THook : Delegate {
            foreach (THook hook in hooks?.GetInvocationList() ?? Array.Empty<Delegate>()) method = wrap(hook, method);
            return method;
        }
    }
}

namespace On.RoR2 {
    using Game = global::RoR2;

    public static class HealthComponent {
        public delegate void orig_TakeDamageProcess(Game.HealthComponent self, Game.DamageInfo damageInfo);
        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, Game.HealthComponent self, Game.DamageInfo damageInfo);
        public static event hook_TakeDamageProcess TakeDamageProcess;
        internal static orig_TakeDamageProcess Chain(orig_TakeDamageProcess method) =>
            HookChain.Wrap(TakeDamageProcess, method, (hook, orig) => (self, damageInfo) => hook(orig, self, damageInfo));
    }

    public static class CharacterBody {
        public delegate void orig_Start(Game.CharacterBody self);
        public delegate void hook_Start(orig_Start orig, Game.CharacterBody self);
        public static event hook_Start Start;
        internal static orig_Start Chain(orig_Start method) =>
            HookChain.Wrap(Start, method, (hook, orig) => self => hook(orig, self));
    }

    public static class GlobalEventManager {
        public delegate void orig_OnCharacterHitGroundServer(Game.GlobalEventManager self, Game.CharacterBody characterBody, Game.CharacterMotor.HitGroundInfo hitGroundInfo);
        public delegate void hook_OnCharacterHitGroundServer(orig_OnCharacterHitGroundServer orig, Game.GlobalEventManager self, Game.CharacterBody characterBody, Game.CharacterMotor.HitGroundInfo hitGroundInfo);
        public static event hook_OnCharacterHitGroundServer OnCharacterHitGroundServer;
        internal static orig_OnCharacterHitGroundServer Chain(orig_OnCharacterHitGroundServer method) =>
            HookChain.Wrap(OnCharacterHitGroundServer, method, (hook, orig) => (self, body, info) => hook(orig, self, body, info));
    }

    public static class CharacterModel {
        public delegate void orig_UpdateOverlays(Game.CharacterModel self);
        public delegate void hook_UpdateOverlays(orig_UpdateOverlays orig, Game.CharacterModel self);
        public static event hook_UpdateOverlays UpdateOverlays;
        internal static orig_UpdateOverlays Chain(orig_UpdateOverlays method) =>
            HookChain.Wrap(UpdateOverlays, method, (hook, orig) => self => hook(orig, self));
    }
}

namespace IL.RoR2 {
    using Game = global::RoR2;

    public static class EquipmentSlot {
        static readonly MethodBase method = typeof(Game.EquipmentSlot).GetMethod(nameof(Game.EquipmentSlot.OnEquipmentExecuted));
        public static event ILContext.Manipulator OnEquipmentExecuted_refEquipmentLocation_EquipmentIndex {
            add => ILHooks.Add(method, value);
            remove => ILHooks.Remove(method, value);
        }
    }

    public static class GlobalEventManager {
        static readonly MethodBase method = typeof(Game.GlobalEventManager).GetMethod("HitGround", BindingFlags.Static | BindingFlags.NonPublic);
        public static event ILContext.Manipulator OnCharacterHitGroundServer {
            add => ILHooks.Add(method, value);
            remove => ILHooks.Remove(method, value);
        }
    }

    static class ILHooks {
        static readonly Dictionary<MethodBase, List<ILContext.Manipulator>> manipulators = new();

        internal static void Add(MethodBase method, ILContext.Manipulator manipulator) {
            if (!manipulators.ContainsKey(method)) manipulators[method] = new();
            manipulators[method].Add(manipulator);
            Apply(method);
        }

        internal static void Remove(MethodBase method, ILContext.Manipulator manipulator) {
            manipulators[method].Remove(manipulator);
            Apply(method);
        }

#if NET
        static readonly Harmony harmony = new("stubs.il-hooks");

        static void Apply(MethodBase method) {
            harmony.Unpatch(method, HarmonyPatchType.Transpiler, harmony.Id);
            harmony.Patch(method, transpiler: new HarmonyMethod(typeof(ILHooks).GetMethod(nameof(Transpile), BindingFlags.Static | BindingFlags.NonPublic)));
        }

        static IEnumerable<CodeInstruction> Transpile(IEnumerable<CodeInstruction> instructions, MethodBase original) {
            var il = new ILContext(instructions.Select(c => new Instruction(c.opcode, c.operand) { source = c }).ToList());
            foreach (var manipulator in manipulators[original]) manipulator(il);
            return il.Instrs.Select(i => {
                var code = (CodeInstruction)i.source ?? new CodeInstruction(i.OpCode, i.Operand);
                code.opcode = i.OpCode;
                code.operand = i.Operand;
                return code;
            }).ToList();
        }
#else
        static void Apply(MethodBase method) => throw new PlatformNotSupportedException("IL hooks are applied by the net10.0 build of the stand-ins.");
#endif
    }
}

namespace Mono.Cecil.Cil {
    public class Instruction {
        public OpCode OpCode;
        public object Operand;
        // The Harmony instruction this one was read from, which keeps its labels and blocks.
        internal object source;
        public Instruction(OpCode opCode, object operand) { OpCode = opCode; Operand = operand; }
    }
}

namespace MonoMod.Cil {
    public class ILContext {
        public delegate void Manipulator(ILContext il);
        public readonly List<Instruction> Instrs;
        public ILContext(List<Instruction> instrs) => Instrs = instrs;
    }

    public class ILCursor {
        readonly ILContext context;
        int index;
        public ILCursor(ILContext context) => this.context = context;
        public Instruction Next => index < context.Instrs.Count ? context.Instrs[index] : null;

        /// <summary>Moves before the first run of instructions, from here on, that the predicates match in order.</summary>
        public ILCursor GotoNext(params Func<Instruction, bool>[] predicates) {
            for (int i = index; i + predicates.Length <= context.Instrs.Count; i++) {
                if (predicates.Select((match, k) => match(context.Instrs[i + k])).All(m => m)) {
                    index = i;
                    return this;
                }
            }
            throw new KeyNotFoundException("No instructions match the pattern.");
        }
    }

    public static class ILPatternMatchingExt {
        public static bool MatchCallOrCallvirt<T>(this Instruction instr, string name) =>
            (instr.OpCode == OpCodes.Call || instr.OpCode == OpCodes.Callvirt) && instr.Operand is MethodBase method
            && method.DeclaringType == typeof(T) && method.Name == name;
    }
}
