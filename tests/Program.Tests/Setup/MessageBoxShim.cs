using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Loader;

namespace Program.Tests.Setup;

/// <summary>
/// The setup programs' settings classes show load/save errors with System.Windows.MessageBox,
/// so their methods can't be compiled where WPF isn't installed. This hands the runtime a small
/// PresentationFramework holding only MessageBox.Show(string), which does nothing, so those
/// methods run here. Nothing else of WPF is provided.
/// </summary>
static class MessageBoxShim
{
	static int _installed;

	public static void Install()
	{
		if (Interlocked.Exchange(ref _installed, 1) == 1) return;

		AssemblyLoadContext.Default.Resolving += (context, name) =>
		{
			if (name.Name != "PresentationFramework") return null;

			var assembly = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
			var module = assembly.DefineDynamicModule(name.Name);
			var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int));
			result.DefineLiteral("None", 0);
			result.CreateType();
			var messageBox = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
			var show = messageBox.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result, [typeof(string)]);
			var il = show.GetILGenerator();
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Ret);
			messageBox.CreateType();

			var image = new MemoryStream();
			assembly.Save(image);
			image.Position = 0;
			return context.LoadFromStream(image);
		};
	}
}
