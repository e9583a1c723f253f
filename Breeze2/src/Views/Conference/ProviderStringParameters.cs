/*
 * Names the parameters a provider string can take: title, add-in and add-in link.
 */
namespace Breeze2.Views.Conference
{
	public enum ProviderStringParameters
	{
		Title,
		AddIn,
		AddInLink,
	}
}
