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
				var coreModule = core.DefineDynamicModule(name.Name);
				coreModule.DefineType("System.Windows.Media.DrawingImage", TypeAttributes.Public | TypeAttributes.Class).CreateType();
				DefineCursors(coreModule);
				return Load(context, core);
			}
			if (name.Name == "WindowsBase") return dispatcherAssembly ??= BuildDispatcher(name);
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
			DefineApplication(context, module, name.Version);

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

	// IntelliReports' report loader holds a wait cursor (CogUiFramework OverrideCursor) while it
	// loads the report's tables: Cursors.Wait (null here), Application.Current and its Dispatcher,
	// whose Invoke runs nothing, so no cursor is set.
	static void DefineCursors(ModuleBuilder module)
	{
		var cursor = module.DefineType("System.Windows.Input.Cursor", TypeAttributes.Public | TypeAttributes.Class).CreateType();
		var cursors = module.DefineType("System.Windows.Input.Cursors", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
		Getter(cursors, "Wait", cursor, MethodAttributes.Static, il => il.Emit(OpCodes.Ldnull));
		cursors.CreateType();
	}

	// The runtime lists a WindowsBase of its own (an older version), so the default context takes
	// no other: this one lives in a context of its own.
	static Assembly dispatcherAssembly;

	static Assembly BuildDispatcher(AssemblyName name)
	{
		var assembly = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
		var module = assembly.DefineDynamicModule(name.Name);
		var dispatcher = module.DefineType("System.Windows.Threading.Dispatcher", TypeAttributes.Public | TypeAttributes.Class);
		dispatcher.DefineDefaultConstructor(MethodAttributes.Public);
		dispatcher.DefineMethod("Invoke", MethodAttributes.Public, typeof(void), [typeof(Action)]).GetILGenerator().Emit(OpCodes.Ret);
		var dispatcherType = dispatcher.CreateType();
		var dispatcherObject = module.DefineType("System.Windows.Threading.DispatcherObject", TypeAttributes.Public | TypeAttributes.Class);
		dispatcherObject.DefineDefaultConstructor(MethodAttributes.Public);
		Getter(dispatcherObject, "Dispatcher", dispatcherType, 0, il => il.Emit(OpCodes.Newobj, dispatcherType.GetConstructor(Type.EmptyTypes)!));
		dispatcherObject.CreateType();
		return Load(new AssemblyLoadContext("WindowsBase shim"), assembly);
	}

	static void DefineApplication(AssemblyLoadContext context, ModuleBuilder module, Version version)
	{
		var windowsBase = context.LoadFromAssemblyName(new AssemblyName("WindowsBase") { Version = version });
		var application = module.DefineType("System.Windows.Application", TypeAttributes.Public | TypeAttributes.Class,
			windowsBase.GetType("System.Windows.Threading.DispatcherObject", true));
		var ctor = application.DefineDefaultConstructor(MethodAttributes.Public);
		Getter(application, "Current", application, MethodAttributes.Static, il => il.Emit(OpCodes.Newobj, ctor));
		application.CreateType();
	}

	static void Getter(TypeBuilder type, string name, Type returns, MethodAttributes kind, Action<ILGenerator> value)
	{
		var get = type.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig | kind, returns, Type.EmptyTypes);
		var il = get.GetILGenerator();
		value(il);
		il.Emit(OpCodes.Ret);
		type.DefineProperty(name, PropertyAttributes.None, returns, null).SetGetMethod(get);
	}
}
