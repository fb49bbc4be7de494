namespace ElroMex {
	/// <summary>Something a character can use when close to it, such as a door or a pickup.</summary>
	public interface IInteractable {
		/// <summary>The prompt shown for it.</summary>
		string Label { get; }

		/// <summary>Uses it on behalf of the character.</summary>
		void Interact(Character character);
	}
}
