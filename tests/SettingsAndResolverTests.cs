/*
 * Checks two start-up pieces: the settings section loaded for the add-in assembly, and the
 * assembly resolver hook, which must refuse a second attach once Connect's static constructor has
 * run; parallel test runs are turned off for the whole assembly.
 */
using System;
using System.Runtime.CompilerServices;
using Torritix.Toad.SSMSAddin.Config;
using Torritix.Toad.SSMSAddin.LiveTime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torritix.Toad.SSMSAddin.Tests
{
    /// <summary>
    /// The settings and the assembly resolver that the start rests on.
    /// </summary>
    public class SettingsAndResolverTests
    {
        [Fact]
        public void Load_ShippedConfigFile_GivesToadEditionAndShortVersion()
        {
            // Load is given the path of the assembly holding Connect, so the expected values come
            // from that build's shipped settings.
            SSMSAddinConfigurationSection ssmsAddinConfigurationSection
                = SSMSAddinConfigurationSection.Load(typeof(Connect).Assembly.Location);

            Assert.Equal("Professional", ssmsAddinConfigurationSection.ToadEdition);
            Assert.Equal(new Version(6, 1), ssmsAddinConfigurationSection.ToadShortVersion);
        }

        [Fact]
        public void AttachToDomain_AssemblyResolve_AfterTheStartAttached_IsRefused()
        {
            // Forces Connect's static constructor, which runs at most once per domain, so the
            // outcome does not depend on test order.
            RuntimeHelpers.RunClassConstructor(typeof(Connect).TypeHandle);

            Assert.Throws<InvalidOperationException>(() => SSMSAddinCoreAssemblyLoader.AttachToDomain_AssemblyResolve());
        }
    }
}
