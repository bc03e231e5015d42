/*
 * Reads two keys from the resources embedded in the app's assembly and checks their neutral text.
 */
using System.Globalization;
using System.Resources;
using Xunit;

namespace AlnoVik.Tests
{
    public class ResourcesTests
    {
        /// <summary>Every page reads its texts through AlnoVik.Resx.AppResources at run time.</summary>
        [Fact]
        public void TheAppStringsResolveFromTheEmbeddedResources()
        {
            var resources = new ResourceManager("AlnoVik.Resx.AppResources", typeof(AlnoVik.App).Assembly);
            // Passing the invariant culture selects the neutral resources, whatever the test
            // machine's culture is.
            Assert.Equal("Login", resources.GetString("Login_LoginTitle", CultureInfo.InvariantCulture));
            Assert.Equal("Profile & Settings", resources.GetString("Profile_Setting", CultureInfo.InvariantCulture));
        }
    }
}
