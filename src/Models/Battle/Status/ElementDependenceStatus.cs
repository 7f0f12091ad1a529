/*
 * Abstract base for statuses tied to an element and a rate; the int rate is wrapped in a Rate
 * once, in the constructor.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status {
	public abstract class ElementDependenceStatus : ExtraStatusBase {
		protected Element element;

		protected Rate rate;

		public ElementDependenceStatus(Element element, int rate) {
			this.element = element;
			this.rate = new Rate(rate);
		}

		/**
		 * 同一のステータスか判定する.
		 */
		public override bool IsDuplicate(ExtraStatus extraStatus) {
			// A duplicate needs the same concrete type and the same element, and rate is ignored,
			// so two of one type on one element with rates 10 and 30 match; extraStatus must not
			// be null.
			if (this.GetType() == extraStatus.GetType()) {
				var battleCommandExtraStatus = extraStatus as ElementDependenceStatus;
				return battleCommandExtraStatus.element == element;
			}
			return false;
		}
	}
}
