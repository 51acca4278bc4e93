namespace Brironix.UISigma.Behaviour {
	// Order matters: Page treats a level >= Warning as a warning.
	public enum SevLevel {
		UnexpectedError,
		Warning,
		Empty
	}

	public enum GenericQueryMode {
		DoQuery,
		GetInfo,
		SearchFilter
	}

	public enum RscType {
		BehaviourMessage
	}

	public enum RequiredLevel {
		NoConstraint,
		BusinessRequired
	}

	public enum ValueCase {
		NoConstraint,
		Upper,
		Lower
	}
}
