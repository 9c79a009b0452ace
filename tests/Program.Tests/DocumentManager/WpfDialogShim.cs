using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace Program.Tests.DocumentManager;

/// <summary>
/// The document manager's file code reports errors through WpfMessageBox, whose signatures name
/// PresentationFramework's Window and MessageBox enums, and its link rows carry a DrawingImage
/// icon, so those methods and rows can't be used where WPF isn't installed. This hands the runtime
/// a small PresentationFramework holding only those types (and MessageBox.Show(string), as the
/// setup tests' shim has it) and a PresentationCore holding only DrawingImage, so the code runs
/// here on its paths that show nothing. It is registered when the test assembly loads, ahead of
/// any other resolver, so every test sees the same assemblies.
/// </summary>
static class WpfDialogShim
{
	[ModuleInitializer]
	internal static void Install()
	{
		AssemblyLoadContext.Default.Resolving += (context, name) =>
		{
			// Tests run in parallel: build each shim once, and hand back the one already loaded.
			lock (typeof(WpfDialogShim))
			{
				return context.Assemblies.FirstOrDefault(loaded => loaded.GetName().Name == name.Name) ?? Build(context, name);
			}
		};
	}

	static Assembly Build(AssemblyLoadContext context, AssemblyName name)
	{
		{
			if (name.Name == "PresentationCore")
			{
				var core = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
				core.DefineDynamicModule(name.Name).DefineType("System.Windows.Media.DrawingImage", TypeAttributes.Public | TypeAttributes.Class).CreateType();
				return Load(context, core);
			}
			if (name.Name != "PresentationFramework") return null;

			var assembly = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
			var module = assembly.DefineDynamicModule(name.Name);
			var result = DefineEnum(module, "MessageBoxResult", ("None", 0), ("OK", 1), ("Cancel", 2), ("Yes", 6), ("No", 7));
			DefineEnum(module, "MessageBoxButton", ("OK", 0), ("OKCancel", 1), ("YesNoCancel", 3), ("YesNo", 4));
			DefineEnum(module, "MessageBoxImage", ("None", 0), ("Error", 16), ("Question", 32), ("Warning", 48), ("Information", 64));
			DefineEnum(module, "MessageBoxOptions", ("None", 0));
			// Window.Close() too, as a view model's command that closes its window after its work names it.
			var window = module.DefineType("System.Windows.Window", TypeAttributes.Public | TypeAttributes.Class);
			window.DefineMethod("Close", MethodAttributes.Public, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
			window.CreateType();

			var messageBox = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
			var show = messageBox.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result, [typeof(string)]);
			var il = show.GetILGenerator();
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Ret);
			messageBox.CreateType();

			return Load(context, assembly);
		}
	}

	static Assembly Load(AssemblyLoadContext context, PersistedAssemblyBuilder assembly)
	{
		var image = new MemoryStream();
		assembly.Save(image);
		image.Position = 0;
		return context.LoadFromStream(image);
	}

	static Type DefineEnum(ModuleBuilder module, string name, params (string Name, int Value)[] members)
	{
		var type = module.DefineEnum("System.Windows." + name, TypeAttributes.Public, typeof(int));
		foreach (var (memberName, value) in members)
		{
			type.DefineLiteral(memberName, value);
		}
		return type.CreateType();
	}
}
