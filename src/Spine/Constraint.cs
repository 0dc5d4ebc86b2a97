/*
 * Shared contract: anything with an Update method, with constraints also exposing an Order value.
 */
namespace Spine {
	public interface IConstraint : IUpdatable {
		int Order { get; }
	}

	public interface IUpdatable {
		void Update ();
	}
}
