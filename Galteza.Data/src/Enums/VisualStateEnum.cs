/*
 * Four states with implicit values 0 to 3; Everything, at 0, is the default.
 */
namespace Galteza.Data.Enums
{
	public enum VisualStateEnum
	{
		Everything,
		Adding,
		Completed,
		EditSrvOrderWithCategory
	}
}
