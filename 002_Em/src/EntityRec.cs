/*
 * Base record for entities: all three virtual hooks are empty until overridden.
 */
using EvriRio;

namespace Em {

	public class EntityRec : Record {
		
		public EntityRec(Table table) : base(table) {}
	
		public virtual void ResetApografiAdders() {}
		public virtual void ResetYearToDateAdders() {}
		public virtual void GetApografiFrom(EntityRec oldRec) {}
	}

}
