using System.Reflection;
using AltBeaconOrg.BoundBeacon;
using Android.Runtime;
using Xunit;

namespace IxvoNix.Tests.Binding
{
    /// <summary>
    /// Job 24: the binding's registrations, as the host runs them at start, answer the lookup of the
    /// Java class names the host wraps.
    /// </summary>
    public class TypeRegistrationsTests
    {
        [Fact]
        public void RegisteredPackagesResolveJavaNamesToTheirWrappers()
        {
            typeof(Beacon).Assembly.GetType("Java.Interop.__TypeRegistrations")
                .GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.Static)
                .Invoke(null, null);

            Assert.Equal(typeof(Beacon), TypeManager.GetJavaToManagedType("org/altbeacon/beacon/Beacon"));
            Assert.Equal(typeof(BeaconParser.BeaconLayoutException), TypeManager.GetJavaToManagedType("org/altbeacon/beacon/BeaconParser$BeaconLayoutException"));
            Assert.Null(TypeManager.GetJavaToManagedType("org/altbeacon/beacon/Unknown"));
        }
    }
}
