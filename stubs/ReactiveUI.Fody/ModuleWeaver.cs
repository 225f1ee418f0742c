// Stand-in for ReactiveUI.Fody's weaver, run by Fody in the head's build. Each auto-property marked
// [Reactive] in a class that implements ReactiveUI.IReactiveObject gets a setter that sets its backing
// field and raises the change through ReactiveUI, only when the value changes:
//     set => this.RaiseAndSetIfChanged(ref <Name>k__BackingField, value, "Name");
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ReactiveUI.Fody
{
    public class ModuleWeaver : BaseModuleWeaver
    {
        /// <summary>
        /// Only [Reactive] properties are woven; ReactiveUI.Fody also weaves [ObservableAsProperty]
        /// and [ReactiveDependency] properties, which this stub leaves as written.
        /// </summary>
        public override void Execute()
        {
            var ReactiveUI = ModuleDefinition.AssemblyResolver.Resolve(ModuleDefinition.AssemblyReferences.First(a => a.Name == "ReactiveUI"));
            var RaiseAndSetIfChanged = ModuleDefinition.ImportReference(ReactiveUI.MainModule.GetType("ReactiveUI.IReactiveObjectExtensions")
                .Methods.Single(m => m.Name == "RaiseAndSetIfChanged"));

            foreach (var Tipo in ModuleDefinition.GetTypes().Where(EsReactivo))
            {
                foreach (var Propiedad in Tipo.Properties.Where(p => p.SetMethod != null
                    && p.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
                {
                    var Campo = Tipo.Fields.FirstOrDefault(f => f.Name == $"<{Propiedad.Name}>k__BackingField");
                    if (Campo == null)
                    {
                        WriteError($"{Tipo.FullName}.{Propiedad.Name}: [Reactive] needs an auto-property");
                        continue;
                    }
                    var Metodo = new GenericInstanceMethod(RaiseAndSetIfChanged);
                    Metodo.GenericArguments.Add(Tipo);
                    Metodo.GenericArguments.Add(Propiedad.PropertyType);

                    var Setter = Propiedad.SetMethod;
                    Setter.Body.Instructions.Clear();
                    Setter.DebugInformation.SequencePoints.Clear();
                    var il = Setter.Body.GetILProcessor();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldflda, Campo);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Ldstr, Propiedad.Name);
                    il.Emit(OpCodes.Call, Metodo);
                    il.Emit(OpCodes.Pop);
                    il.Emit(OpCodes.Ret);
                }
            }
        }

        static bool EsReactivo(TypeDefinition Tipo)
        {
            for (var t = Tipo; t != null; t = t.BaseType?.Resolve())
                if (t.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
                    return true;
            return false;
        }

        public override IEnumerable<string> GetAssembliesForScanning() => Enumerable.Empty<string>();
    }
}
