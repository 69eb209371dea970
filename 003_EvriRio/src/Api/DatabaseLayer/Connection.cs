/*
 * Declares an internal connection class that holds no state and has a constructor that does
 * nothing.
 */
namespace EvriRio.Api.DatabaseLayer {
	class Connection {
		public Connection() {

		}
	}
}
