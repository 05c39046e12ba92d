/*
 * Purposes for generating a system customization, numbered 0 (Documentation) to 5
 * (ForServerCustomization).
 */
namespace cyravik.Contract.Common
{
	public enum dvSystemCustomizationGenerationPurpose
	{
		Documentation,
		Template,
		Regular,
		Partial,
		Administration,
		ForServerCustomization
	}
}
