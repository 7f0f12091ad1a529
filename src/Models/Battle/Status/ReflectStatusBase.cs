/*
 * Abstract reflection base that turns an int power into a Rate and scales incoming damage by it.
 */
using Selririx.Moefan.Utils;
namespace Selririx.Moefan.Models.Battle.Status {
	public abstract class ReflectStatusBase : ExtraStatusBase {
		private Rate reflectPower;
		public ReflectStatusBase(int power) {
			reflectPower = new Rate(power);
		}
		public long ReflectDamage(long damage) {
			return reflectPower.convert(damage);
		}
	}
}
