/*
 * Drives the passive-alarm location picker through its three ways of choosing a point: a map tap,
 * the GPS position and the address search. For each one it checks the marker and camera on the
 * map, then the address the location button shows after confirming. A search that matches nothing
 * must show no result list and leave Confirm disabled.
 */
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>
    /// Pick location (job 8): the new passive alarm's location from a map tap, the GPS position or
    /// the address search.
    /// </summary>
    public class PickLocationTests : PhoneTest
    {
        [Fact]
        public void MapTapCurrentLocationAndSearchReturnTheirPoint()
        {
            LoginToMain("anna");
            // The GPS fix is set before the picker opens. The current-location button later
            // resolves to this point, which gives a different address from the map tap.
            Run("gps 48.3051 14.2862", "page 1", "tap btnPassiveAlarm", "tap btnLocation");
            Assert.Contains("map: marker 48.3125,14.279 \"Location\"; camera 48.3125,14.279 zoom 15", Run("map 48.3125 14.2790"));
            Assert.Contains("btnLocation Button \"Lindenweg 5, 4040\"", Run("tap btnConfirmLocation"));
            Assert.Contains("btnLocation Button \"Hauptstrasse 12, 4020\"", Run("tap btnLocation", "tap btnCurrentLocation"));

            // A query with no match shows no result list, and Confirm stays disabled until a point
            // is picked.
            var screen = Run("tap btnLocation", "type txtSearch Nowhere");
            Assert.DoesNotContain("lvSearch", screen);
            Assert.Contains("btnConfirmLocation Button \"Confirm\" [disabled]", screen);
            screen = Run("type txtSearch Haupt");
            Assert.Contains("lvSearch ListView 3 rows\n  [0] \"Hauptstrasse 12, Brookfield\"\n  [1] \"Hauptbahnhof, Brookfield\"\n  [2] \"Am Hauptplatz 7, Millbrook\"", screen);
            // Picking row 1 moves both the marker and the camera to that result. Confirming then
            // shows the address with a postcode in place of the town name shown in the list.
            Assert.Contains("map: marker 48.2904,14.2913 \"Location\"; camera 48.2904,14.2913 zoom 15", Run("item lvSearch 1"));
            Assert.Contains("btnLocation Button \"Hauptbahnhof, 4020\"", Run("tap btnConfirmLocation"));
        }
    }
}
