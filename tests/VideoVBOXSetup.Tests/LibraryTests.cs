/*
 * Tests shared library helpers: the padded version string, conversion between g and m/s², and the
 * employee and department checks.
 */
using Melmevo.Global;
using Melmevo.Information;
using Xunit;

namespace VideoVBOXSetup.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Major and minor are padded to three digits and the build to four.
        /// </summary>
        [Fact]
        public void VersionIsTheCallersPaddedVersionAndBuild()
        {
            // This test assembly is built as version 1.2.34.
            Assert.Equal("Version 001.002 Build 0034", Melmevo.AssemblyInformation.AssemblyInformation.Version);
        }

        [Fact]
        public void AccelerationConvertsToMetresPerSecondSquaredAndBack()
        {
            // Half a g is 0.5 × 9.80665 = 4.903325 m/s²; converting back must recover 0.5 to
            // twelve decimal places.
            double metres = Constants.Acceleration.GtoMetresPerSecondSquared(0.5);
            Assert.Equal(4.903325, metres, 6);
            Assert.Equal(0.5, Constants.Acceleration.MetresPerSecondSquaredtoG(metres), 12);
        }

        [Fact]
        public void NoDepartmentOffTheWorkDomain()
        {
            // Each check is expected to be false, so this passes only where the user is off the
            // work domain.
            Assert.False(EmployeeInformation.IsUserAnEmployee());
            Assert.False(EmployeeInformation.IsUserProductionDepartment());
            Assert.False(EmployeeInformation.IsUserDevelopmentDepartment());
            Assert.False(EmployeeInformation.IsUserSupportDepartment());
            Assert.False(EmployeeInformation.IsUserTestingDepartment());
        }
    }
}
