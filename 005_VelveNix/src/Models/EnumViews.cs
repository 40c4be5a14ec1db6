/*
 * Numbers the application views 0 to 5, from HomeView to AboutView.
 */
namespace VelveNix.Models
{
	public enum EnumViews
	{
		HomeView = 0,
		ExploreView = 1,
		LoaderView = 2,
		ConfigurationsView = 3,
		CompilationView = 4,
		AboutView = 5
    }
}
