using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using RapidRebar.Properties;
using Xunit;

namespace RapidRebar.Tests
{
    public class AddInTests
    {
        [Fact]
        public void EveryImageOfTheResourcesLoads()
        {
            // The generated Resources properties are internal static, hence NonPublic; the Bitmap
            // and Icon ones are the images.
            PropertyInfo[] images = typeof(Resources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(Bitmap) || p.PropertyType == typeof(Icon))
                .ToArray();

            // Must follow the number of images in Resources.
            Assert.Equal(88, images.Length);
            Assert.All(images, image => Assert.NotNull(image.GetValue(null)));
        }

        [Fact]
        public void ShowExpDateMessageCountsTheDaysToTheExpiryDate()
        {
            // Days truncates toward zero: 1.5 days past the date gives -1.
            int days = (new DateTime(2026, 8, 1) - DateTime.Now).Days;

            string output = ConsoleOutput.Of(Utils.ShowExpDateMessage);

            // Holds only once the licence has run out.
            Assert.True(days < 0);
            Assert.Equal("Entitlement API: RapidRebar will expire in " + days + " days\n"
                + "Please contact with RapidRebar team to extend your license." + Environment.NewLine, output);
        }

        [Fact]
        public void OnStartupFailsAndMakesNoPanelOnceTheLicenceHasExpired()
        {
            UIControlledApplication application = new UIControlledApplication();
            Result result = Result.Succeeded;

            string output = ConsoleOutput.Of(() => result = new App().OnStartup(application));

            Assert.Equal(Result.Failed, result);
            Assert.StartsWith("Entitlement API: RapidRebar has expired.", output);
            // No tab shows the licence check runs before CreateRibbonTab.
            Assert.Empty(application.Tabs);
        }
    }
}
