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
/// here on its paths that show nothing. View models that cast their window or call ShowBusy/HideBusy also get
/// DataGrid, IComponentConnector (System.Xaml) and an Application whose WindowsBase Dispatcher runs calls at once.
/// A folder dialog (OpenFolderDialog) picks the folder a test names under ChosenFolderKey.
/// It is registered when the test assembly loads, ahead of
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

	static Assembly windowsBaseShim;

	static Assembly Build(AssemblyLoadContext context, AssemblyName name)
	{
		{
			if (name.Name == "PresentationCore")
			{
				var core = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
				var coreModule = core.DefineDynamicModule(name.Name);
				coreModule.DefineType("System.Windows.Media.DrawingImage", TypeAttributes.Public | TypeAttributes.Class).CreateType();
				// A toolbar button's icon (payment posting and cash receipting read theirs from the application's resources).
				coreModule.DefineType("System.Windows.Media.ImageSource", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Class).CreateType();
				DefineCursors(coreModule);
				// A view model's shown/hidden property (the bank calculation's anniversary dates).
				DefineEnum(coreModule, "Visibility", ("Visible", 0), ("Hidden", 1), ("Collapsed", 2));
				DefineBrushes(coreModule);
				return Load(context, core);
			}
			if (name.Name == "System.Xaml")
			{
				// A window's generated part implements IComponentConnector; casting to a window type loads it.
				var xaml = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
				var connector = xaml.DefineDynamicModule(name.Name).DefineType("System.Windows.Markup.IComponentConnector", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
				const MethodAttributes member = MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.NewSlot | MethodAttributes.HideBySig;
				connector.DefineMethod("Connect", member, typeof(void), [typeof(int), typeof(object)]);
				connector.DefineMethod("InitializeComponent", member, typeof(void), Type.EmptyTypes);
				connector.CreateType();
				return Load(context, xaml);
			}
			if (name.Name == "WindowsBase")
			{
				if (windowsBaseShim is not null) return windowsBaseShim;
				// Dispatcher.Invoke runs the action at once, as WPF does on its own thread; DispatcherObject hands one out.
				var windowsBase = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
				var baseModule = windowsBase.DefineDynamicModule(name.Name);
				var dispatcher = baseModule.DefineType("System.Windows.Threading.Dispatcher", TypeAttributes.Public | TypeAttributes.Class);
				var dispatcherCtor = dispatcher.DefineDefaultConstructor(MethodAttributes.Public);
				var invoke = dispatcher.DefineMethod("Invoke", MethodAttributes.Public, typeof(void), [typeof(Action)]).GetILGenerator();
				invoke.Emit(OpCodes.Ldarg_1);
				invoke.Emit(OpCodes.Callvirt, typeof(Action).GetMethod("Invoke")!);
				invoke.Emit(OpCodes.Ret);
				// A message box (WpfMessageBox) is asked of its dispatcher from "another thread" here:
				// CheckAccess says so, and Invoke(func) hands the box to ShownMessages, which records
				// its text and answers with the default (MessageBoxResult.None), showing nothing.
				var checkAccess = dispatcher.DefineMethod("CheckAccess", MethodAttributes.Public, typeof(bool), Type.EmptyTypes).GetILGenerator();
				checkAccess.Emit(OpCodes.Ldc_I4_0);
				checkAccess.Emit(OpCodes.Ret);
				var invokeOf = dispatcher.DefineMethod("Invoke", MethodAttributes.Public);
				var invokeResult = invokeOf.DefineGenericParameters("TResult")[0];
				invokeOf.SetReturnType(invokeResult);
				invokeOf.SetParameters(typeof(Func<>).MakeGenericType(invokeResult));
				var record = invokeOf.GetILGenerator();
				record.Emit(OpCodes.Ldarg_1);
				record.Emit(OpCodes.Call, typeof(ShownMessages).GetMethod(nameof(ShownMessages.Record))!.MakeGenericMethod(invokeResult));
				record.Emit(OpCodes.Ret);
				// InvokeAsync(func) runs it at once too; awaiting its DispatcherOperation<T> gives the result (a post screen's CurrentItem hooks).
				var operation = baseModule.DefineType("System.Windows.Threading.DispatcherOperation`1", TypeAttributes.Public | TypeAttributes.Class);
				var operationOf = operation.MakeGenericType(operation.DefineGenericParameters("TResult"));
				var taskOf = typeof(Task<>).MakeGenericType(operation.GenericTypeParameters);
				var task = TypeBuilder.GetField(operationOf, operation.DefineField("task", taskOf, FieldAttributes.Private));
				var operationCtor = operation.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [taskOf]);
				var build = operationCtor.GetILGenerator();
				build.Emit(OpCodes.Ldarg_0);
				build.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes)!);
				build.Emit(OpCodes.Ldarg_0);
				build.Emit(OpCodes.Ldarg_1);
				build.Emit(OpCodes.Stfld, task);
				build.Emit(OpCodes.Ret);
				var awaiter = operation.DefineMethod("GetAwaiter", MethodAttributes.Public, typeof(TaskAwaiter<>).MakeGenericType(operation.GenericTypeParameters), Type.EmptyTypes).GetILGenerator();
				awaiter.Emit(OpCodes.Ldarg_0);
				awaiter.Emit(OpCodes.Ldfld, task);
				awaiter.Emit(OpCodes.Callvirt, TypeBuilder.GetMethod(taskOf, typeof(Task<>).GetMethod("GetAwaiter")!));
				awaiter.Emit(OpCodes.Ret);
				var invokeAsync = dispatcher.DefineMethod("InvokeAsync", MethodAttributes.Public);
				var resultOf = invokeAsync.DefineGenericParameters("TResult")[0];
				var funcOf = typeof(Func<>).MakeGenericType(resultOf);
				invokeAsync.SetReturnType(operation.MakeGenericType(resultOf));
				invokeAsync.SetParameters(funcOf);
				var run = invokeAsync.GetILGenerator();
				run.Emit(OpCodes.Ldarg_1);
				run.Emit(OpCodes.Callvirt, TypeBuilder.GetMethod(funcOf, typeof(Func<>).GetMethod("Invoke")!));
				run.Emit(OpCodes.Call, typeof(DispatcherWork).GetMethod(nameof(DispatcherWork.Track))!.MakeGenericMethod(resultOf));
				run.Emit(OpCodes.Call, typeof(Task).GetMethod("FromResult")!.MakeGenericMethod(resultOf));
				run.Emit(OpCodes.Newobj, TypeBuilder.GetConstructor(operation.MakeGenericType(resultOf), operationCtor));
				run.Emit(OpCodes.Ret);
				operation.CreateType();
				var dispatcherObject = baseModule.DefineType("System.Windows.Threading.DispatcherObject", TypeAttributes.Public | TypeAttributes.Class);
				dispatcherObject.DefineDefaultConstructor(MethodAttributes.Public);
				var getDispatcher = dispatcherObject.DefineMethod("get_Dispatcher", MethodAttributes.Public | MethodAttributes.SpecialName, dispatcher, Type.EmptyTypes);
				var get = getDispatcher.GetILGenerator();
				get.Emit(OpCodes.Newobj, dispatcherCtor);
				get.Emit(OpCodes.Ret);
				dispatcherObject.DefineProperty("Dispatcher", PropertyAttributes.None, dispatcher, Type.EmptyTypes).SetGetMethod(getDispatcher);
				dispatcher.CreateType();
				dispatcherObject.CreateType();
				baseModule.DefineType("System.Windows.DependencyObject", TypeAttributes.Public | TypeAttributes.Class, dispatcherObject).CreateType();
				// The view a grid's rows are counted through (a maintenance screen names it but reaches it only through its window).
				baseModule.DefineType("System.ComponentModel.ICollectionView", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
				// The runtime's own WindowsBase facade holds the name in this context, so the shim gets one of its own.
				return windowsBaseShim ??= Load(new AssemblyLoadContext("WindowsBase shim"), windowsBase);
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
			// ShowDialog is named (never reached) by WpfMessageBox, whose boxes go to ShownMessages.
			var showDialog = window.DefineMethod("ShowDialog", MethodAttributes.Public, typeof(bool?), Type.EmptyTypes).GetILGenerator();
			showDialog.Emit(OpCodes.Newobj, typeof(NotSupportedException).GetConstructor(Type.EmptyTypes)!);
			showDialog.Emit(OpCodes.Throw);
			window.CreateType();
			// A maintenance screen names its search grid's row (Selector.SelectedIndex) but reaches it only through its window, which it hasn't got here;
			// a post screen reads its transaction grid's row (a DataGrid, so a Selector) while it has no grid.
			var selector = module.DefineType("System.Windows.Controls.Primitives.Selector", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Class);
			var getIndex = selector.DefineMethod("get_SelectedIndex", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.SpecialName, typeof(int), Type.EmptyTypes).GetILGenerator();
			getIndex.Emit(OpCodes.Ldc_I4_M1);
			getIndex.Emit(OpCodes.Ret);
			selector.DefineMethod("set_SelectedIndex", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.SpecialName, typeof(void), [typeof(int)]).GetILGenerator().Emit(OpCodes.Ret);
			module.DefineType("System.Windows.Controls.DataGrid", TypeAttributes.Public | TypeAttributes.Class, selector.CreateType()).CreateType();
			// The report viewer's view model keeps its parameter controls in a list of UserControl.
			module.DefineType("System.Windows.Controls.UserControl", TypeAttributes.Public | TypeAttributes.Class).CreateType();
			// A window whose templates attach handlers implements IStyleConnector as well.
			var styleConnector = module.DefineType("System.Windows.Markup.IStyleConnector", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
			styleConnector.DefineMethod("Connect", MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.NewSlot | MethodAttributes.HideBySig, typeof(void), [typeof(int), typeof(object)]);
			styleConnector.CreateType();

			// Application.Current is a fresh application whose Dispatcher runs calls at once (ShowBusy/HideBusy).
			var dispatcherBase = Build(context, new AssemblyName("WindowsBase") { Version = name.Version }).GetType("System.Windows.Threading.DispatcherObject")!;
			var application = module.DefineType("System.Windows.Application", TypeAttributes.Public | TypeAttributes.Class, dispatcherBase);
			var applicationCtor = application.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes);
			var ctor = applicationCtor.GetILGenerator();
			ctor.Emit(OpCodes.Ldarg_0);
			ctor.Emit(OpCodes.Call, dispatcherBase.GetConstructor(Type.EmptyTypes)!);
			ctor.Emit(OpCodes.Ret);
			// A test may set the static field "current" to a program's own App (its GetIoC casts Current).
			var currentField = application.DefineField("current", application, FieldAttributes.Public | FieldAttributes.Static);
			var getCurrent = application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, application, Type.EmptyTypes);
			var current = getCurrent.GetILGenerator();
			var fresh = current.DefineLabel();
			current.Emit(OpCodes.Ldsfld, currentField);
			current.Emit(OpCodes.Dup);
			current.Emit(OpCodes.Brfalse_S, fresh);
			current.Emit(OpCodes.Ret);
			current.MarkLabel(fresh);
			current.Emit(OpCodes.Pop);
			current.Emit(OpCodes.Newobj, applicationCtor);
			current.Emit(OpCodes.Ret);
			application.DefineProperty("Current", PropertyAttributes.None, application, Type.EmptyTypes).SetGetMethod(getCurrent);
			// Its Resources hold nothing: every key gives null.
			var resources = module.DefineType("System.Windows.ResourceDictionary", TypeAttributes.Public | TypeAttributes.Class);
			var resourcesCtor = resources.DefineDefaultConstructor(MethodAttributes.Public);
			var item = resources.DefineMethod("get_Item", MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, typeof(object), [typeof(object)]).GetILGenerator();
			item.Emit(OpCodes.Ldnull);
			item.Emit(OpCodes.Ret);
			resources.CreateType();
			var getResources = application.DefineMethod("get_Resources", MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, resources, Type.EmptyTypes);
			var newResources = getResources.GetILGenerator();
			newResources.Emit(OpCodes.Newobj, resourcesCtor);
			newResources.Emit(OpCodes.Ret);
			application.DefineProperty("Resources", PropertyAttributes.None, resources, Type.EmptyTypes).SetGetMethod(getResources);
			// It has no main window (the chart of accounts' load names it as its error box's owner).
			var getMainWindow = application.DefineMethod("get_MainWindow", MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, window, Type.EmptyTypes);
			var noWindow = getMainWindow.GetILGenerator();
			noWindow.Emit(OpCodes.Ldnull);
			noWindow.Emit(OpCodes.Ret);
			application.DefineProperty("MainWindow", PropertyAttributes.None, window, Type.EmptyTypes).SetGetMethod(getMainWindow);
			// Nor any open window (Windows is a new, empty list), so no screen counts as open.
			var windows = module.DefineType("System.Windows.WindowCollection", TypeAttributes.Public | TypeAttributes.Class, typeof(System.Collections.ArrayList));
			var windowsCtor = windows.DefineDefaultConstructor(MethodAttributes.Public);
			windows.CreateType();
			var getWindows = application.DefineMethod("get_Windows", MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, windows, Type.EmptyTypes);
			var noWindows = getWindows.GetILGenerator();
			noWindows.Emit(OpCodes.Newobj, windowsCtor);
			noWindows.Emit(OpCodes.Ret);
			application.DefineProperty("Windows", PropertyAttributes.None, windows, Type.EmptyTypes).SetGetMethod(getWindows);
			// A main window's view model is asked of FrameworkElement.DataContext (behind MainWindow?., never reached here).
			var element = module.DefineType("System.Windows.FrameworkElement", TypeAttributes.Public | TypeAttributes.Class);
			var dataContext = element.DefineMethod("get_DataContext", MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, typeof(object), Type.EmptyTypes).GetILGenerator();
			dataContext.Emit(OpCodes.Ldnull);
			dataContext.Emit(OpCodes.Ret);
			element.CreateType();
			application.CreateType();

			var messageBox = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
			var show = messageBox.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result, [typeof(string)]);
			var il = show.GetILGenerator();
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Ret);
			messageBox.CreateType();
			DefineOpenFolderDialog(module);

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

	/// <summary>The AppContext key a test sets to the folder OpenFolderDialog "chooses".</summary>
	internal const string ChosenFolderKey = "WpfDialogShim.OpenFolderDialog.FolderName";

	// A folder dialog (Microsoft.Win32.OpenFolderDialog over CommonItemDialog and CommonDialog, where its
	// members are declared): Title and ClientGuid are taken and dropped; FolderName is the folder a test
	// put under ChosenFolderKey, and ShowDialog is true when there is one (chosen) and false when not
	// (cancelled).
	static void DefineOpenFolderDialog(ModuleBuilder module)
	{
		const MethodAttributes property = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
		var commonDialog = module.DefineType("Microsoft.Win32.CommonDialog", TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Abstract);
		var baseCtor = commonDialog.DefineDefaultConstructor(MethodAttributes.Family);
		var chosen = typeof(AppContext).GetMethod(nameof(AppContext.GetData), [typeof(string)])!;
		var show = commonDialog.DefineMethod("ShowDialog", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(bool?), Type.EmptyTypes).GetILGenerator();
		show.Emit(OpCodes.Ldstr, ChosenFolderKey);
		show.Emit(OpCodes.Call, chosen);
		show.Emit(OpCodes.Ldnull);
		show.Emit(OpCodes.Cgt_Un);
		show.Emit(OpCodes.Newobj, typeof(bool?).GetConstructor([typeof(bool)])!);
		show.Emit(OpCodes.Ret);
		commonDialog.CreateType();

		var itemDialog = module.DefineType("Microsoft.Win32.CommonItemDialog", TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Abstract, commonDialog);
		var itemCtor = itemDialog.DefineConstructor(MethodAttributes.Family, CallingConventions.Standard, Type.EmptyTypes);
		var init = itemCtor.GetILGenerator();
		init.Emit(OpCodes.Ldarg_0);
		init.Emit(OpCodes.Call, baseCtor);
		init.Emit(OpCodes.Ret);
		foreach (var (name, type) in new[] { ("Title", typeof(string)), ("ClientGuid", typeof(Guid?)) })
		{
			var set = itemDialog.DefineMethod("set_" + name, property, typeof(void), [type]);
			set.GetILGenerator().Emit(OpCodes.Ret);
			itemDialog.DefineProperty(name, PropertyAttributes.None, type, null).SetSetMethod(set);
		}
		itemDialog.CreateType();
		DefineFileDialogs(module, itemDialog, itemCtor);

		var folderDialog = module.DefineType("Microsoft.Win32.OpenFolderDialog", TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Sealed, itemDialog);
		var ctor = folderDialog.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
		ctor.Emit(OpCodes.Ldarg_0);
		ctor.Emit(OpCodes.Call, itemCtor);
		ctor.Emit(OpCodes.Ret);
		var get = folderDialog.DefineMethod("get_FolderName", property, typeof(string), Type.EmptyTypes);
		var folder = get.GetILGenerator();
		folder.Emit(OpCodes.Ldstr, ChosenFolderKey);
		folder.Emit(OpCodes.Call, chosen);
		folder.Emit(OpCodes.Isinst, typeof(string));
		folder.Emit(OpCodes.Ret);
		folderDialog.DefineProperty("FolderName", PropertyAttributes.None, typeof(string), null).SetGetMethod(get);
		folderDialog.CreateType();
	}

	// The image manager's commands name file dialogs (FileDialog's members over CommonItemDialog, where
	// the real ones are declared) in branches a test doesn't take: they are there, take what is set and
	// give nothing.
	static void DefineFileDialogs(ModuleBuilder module, TypeBuilder itemDialog, ConstructorBuilder itemCtor)
	{
		const MethodAttributes property = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
		var fileDialog = module.DefineType("Microsoft.Win32.FileDialog", TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Abstract, itemDialog);
		var fileCtor = fileDialog.DefineConstructor(MethodAttributes.Family, CallingConventions.Standard, Type.EmptyTypes);
		var init = fileCtor.GetILGenerator();
		init.Emit(OpCodes.Ldarg_0);
		init.Emit(OpCodes.Call, itemCtor);
		init.Emit(OpCodes.Ret);
		foreach (var name in new[] { "DefaultExt", "Filter" })
		{
			fileDialog.DefineMethod("set_" + name, property, typeof(void), [typeof(string)]).GetILGenerator().Emit(OpCodes.Ret);
		}
		var fileName = fileDialog.DefineMethod("get_FileName", property, typeof(string), Type.EmptyTypes).GetILGenerator();
		fileName.Emit(OpCodes.Ldnull);
		fileName.Emit(OpCodes.Ret);
		var fileNames = fileDialog.DefineMethod("get_FileNames", property, typeof(string[]), Type.EmptyTypes).GetILGenerator();
		fileNames.Emit(OpCodes.Call, typeof(Array).GetMethod(nameof(Array.Empty))!.MakeGenericMethod(typeof(string)));
		fileNames.Emit(OpCodes.Ret);
		fileDialog.CreateType();
		foreach (var name in new[] { "OpenFileDialog", "SaveFileDialog" })
		{
			var dialog = module.DefineType("Microsoft.Win32." + name, TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Sealed, fileDialog);
			var ctor = dialog.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
			ctor.Emit(OpCodes.Ldarg_0);
			ctor.Emit(OpCodes.Call, fileCtor);
			ctor.Emit(OpCodes.Ret);
			if (name == "OpenFileDialog")
			{
				dialog.DefineMethod("set_Multiselect", property, typeof(void), [typeof(bool)]).GetILGenerator().Emit(OpCodes.Ret);
			}
			dialog.CreateType();
		}
	}

	// The image manager's commands name a white brush (new SolidColorBrush(Colors.White)) in branches a
	// test doesn't take.
	static void DefineBrushes(ModuleBuilder module)
	{
		var color = module.DefineType("System.Windows.Media.Color", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType)).CreateType();
		var colors = module.DefineType("System.Windows.Media.Colors", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
		Getter(colors, "White", color, il =>
		{
			var white = il.DeclareLocal(color);
			il.Emit(OpCodes.Ldloca_S, white);
			il.Emit(OpCodes.Initobj, color);
			il.Emit(OpCodes.Ldloc, white);
		});
		colors.CreateType();
		var brush = module.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Class);
		var ctor = brush.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [color]).GetILGenerator();
		ctor.Emit(OpCodes.Ldarg_0);
		ctor.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes)!);
		ctor.Emit(OpCodes.Ret);
		brush.CreateType();
	}

	// IntelliReports' report loader holds a wait cursor (CogUiFramework OverrideCursor) while it
	// loads the report's tables: Cursors.Wait is null here and Mouse.OverrideCursor stays null,
	// so no cursor is ever set.
	static void DefineCursors(ModuleBuilder module)
	{
		var cursor = module.DefineType("System.Windows.Input.Cursor", TypeAttributes.Public | TypeAttributes.Class).CreateType();
		var cursors = module.DefineType("System.Windows.Input.Cursors", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
		Getter(cursors, "Wait", cursor, il => il.Emit(OpCodes.Ldnull));
		cursors.CreateType();
		var mouse = module.DefineType("System.Windows.Input.Mouse", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
		var property = Getter(mouse, "OverrideCursor", cursor, il => il.Emit(OpCodes.Ldnull));
		var set = mouse.DefineMethod("set_OverrideCursor", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName | MethodAttributes.HideBySig, typeof(void), [cursor]);
		set.GetILGenerator().Emit(OpCodes.Ret);
		property.SetSetMethod(set);
		mouse.CreateType();
	}

	static PropertyBuilder Getter(TypeBuilder type, string name, Type returns, Action<ILGenerator> value)
	{
		var get = type.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig | MethodAttributes.Static, returns, Type.EmptyTypes);
		var il = get.GetILGenerator();
		value(il);
		il.Emit(OpCodes.Ret);
		var property = type.DefineProperty(name, PropertyAttributes.None, returns, null);
		property.SetGetMethod(get);
		return property;
	}
}

/// <summary>
/// The async work the shim's Dispatcher.InvokeAsync started and nobody awaits (a screen's CurrentItem hooks, such as the
/// document-link check on the screen's connection): a test awaits Idle before its next call on that connection.
/// </summary>
public static class DispatcherWork
{
	static readonly List<Task> started = [];

	public static TResult Track<TResult>(TResult result)
	{
		if (result is Task task)
			lock (started) started.Add(task);
		return result;
	}

	public static async Task Idle()
	{
		Task[] pending;
		while ((pending = Pending()).Length > 0)
			await Task.WhenAll(pending);
	}

	static Task[] Pending()
	{
		lock (started)
		{
			started.RemoveAll(task => task.IsCompleted);
			return [.. started];
		}
	}
}

/// <summary>
/// The message boxes WpfMessageBox asked for in this test's flow (the shim's Dispatcher.Invoke hands
/// each here): their text, in order. A test starts capturing by setting Capture; then a box shows
/// nothing and answers None, or the MessageBoxResult value a test sets in Answer (6 is Yes). Without Capture a box
/// throws, as WPF's absence makes it do.
/// </summary>
public static class ShownMessages
{
	static readonly AsyncLocal<List<string>> capture = new();
	static readonly AsyncLocal<int> answer = new();

	public static int Answer
	{
		get => answer.Value;
		set => answer.Value = value;
	}

	public static List<string> Capture
	{
		get => capture.Value;
		set => capture.Value = value;
	}

	public static TResult Record<TResult>(Func<TResult> show)
	{
		if (capture.Value is null)
		{
			throw new NotSupportedException("A message box needs WPF.");
		}

		// ShowCore's lambda keeps its parameters as fields of its closure; "text" is the message.
		capture.Value.Add(show.Target?.GetType().GetField("text")?.GetValue(show.Target) as string);
		return typeof(TResult).IsEnum ? (TResult)Enum.ToObject(typeof(TResult), answer.Value) : default;
	}
}

/// <summary>
/// Runs the async void handlers a property change starts, as a window's dispatcher would, until they end; what they
/// let out, which would end the process, is handed back.
/// </summary>
public sealed class AsyncVoidHandlers : SynchronizationContext
{
	int running;
	readonly List<Exception> escaped = [];

	public static async Task<List<Exception>> Run(Action start)
	{
		var handlers = new AsyncVoidHandlers();
		var outer = Current;
		SetSynchronizationContext(handlers);
		try { start(); }
		finally { SetSynchronizationContext(outer); }
		while (Volatile.Read(ref handlers.running) > 0) await Task.Delay(10);
		return handlers.escaped;
	}

	public override void OperationStarted() => Interlocked.Increment(ref running);
	public override void OperationCompleted() => Interlocked.Decrement(ref running);

	public override void Post(SendOrPostCallback work, object? state)
	{
		try { work(state); }
		catch (Exception ex) { lock (escaped) escaped.Add(ex); }
	}
}
