// Rewritten from its callers: the base of every extra status in this folder.
namespace Selririx.Moefan.Models.Battle.Status {
	/// <summary>
	/// Apply folds the status into a parameter correction and Setting describes its icon. Two
	/// statuses are the same one when their exact runtime types match, unless a subclass says more.
	/// </summary>
	public abstract class ExtraStatusBase : ExtraStatus {
		public abstract MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection);

		public abstract ExtraStatusSetting Setting();

		public virtual bool IsDuplicate(ExtraStatus extraStatus) {
			return GetType() == extraStatus.GetType();
		}
	}
}
