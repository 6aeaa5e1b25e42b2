/*
 * Wraps an ItemListDefinition, starting with a newly constructed one.
 */
using Zalvitor;

namespace Zalvitor {
	public class Trajectile {
		public ItemListDefinition itemDef = new ItemListDefinition();

		public Trajectile() {
		}
	}
}
