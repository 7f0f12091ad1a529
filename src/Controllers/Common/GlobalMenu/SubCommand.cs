// Rewritten from its callers: the global menu's sub menus.
namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
	public enum SubCommand {
		Quest,
		Monster,
		Restaurant
	}
}
