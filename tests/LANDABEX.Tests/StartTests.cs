using System;
using AndroidHost;
using Seltetec.Componentes;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// The app started on the Android host stand-in as a user starts it: splash, main menu,
    /// permissions, exit and home. The collection points the four address settings at this machine
    /// and keeps these runs apart from the other users of the one device object.
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class StartTests : IDisposable
    {
        readonly Host host = new Host();

        public StartTests(LoopbackFixture _fixture)
        {
        }

        public void Dispose()
        {
            host.Stop();
            Environment.SetEnvironmentVariable("LANDABEX_HOST_REFUSE_PERMISSIONS", null);
            // The app's end stops its encoder thread; the next start in this process stands for a
            // new process, with the device not closing.
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = true;
            System.Threading.Thread.Sleep(50);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = false;
        }

        string StartToMainMenu()
        {
            host.Start();
            host.WaitFor("LOADING...");
            return host.WaitFor("Execute test (disabled)");
        }

        [Fact]
        public void Start_ShowsSplashThenMainMenuWithItsButtonsAndItems()
        {
            string screen = StartToMainMenu();

            Assert.Contains("toolbar: home", screen);
            Assert.Contains("toolbar: conectivityOFF", screen);
            Assert.Contains("toolbar: alarms_dis", screen);
            Assert.Contains("button: Settings (disabled)", screen);
            Assert.Contains("button: Databases", screen);
            Assert.DoesNotContain("Databases (disabled)", screen);
        }

        [Fact]
        public void PermissionsRefused_AlertThenForcedExit()
        {
            Environment.SetEnvironmentVariable("LANDABEX_HOST_REFUSE_PERMISSIONS", "1");
            host.Start();

            host.WaitFor("You need give permissions to run application");
            host.Do("answer Ok");

            Assert.True(host.WaitForExit());
        }

        [Fact]
        public void BackOnMainMenu_AsksAndExitsOnlyOnYes()
        {
            StartToMainMenu();

            host.Do("back");
            host.WaitFor("Do you want to exit the application?");
            host.Do("answer No");
            Assert.DoesNotContain("Do you want to exit", host.Screen());
            Assert.False(host.HasExited);

            host.Do("back");
            host.WaitFor("Do you want to exit the application?");
            host.Do("answer Yes");

            Assert.True(host.WaitForExit());
            Assert.True(CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion);
        }

        [Fact]
        public void Home_FromThePushedConnectionPage_BackToMainMenu()
        {
            StartToMainMenu();
            host.Do("tap conectivityOFF");
            host.WaitFor("(ConnectionPage)");

            host.Do("tap home");

            Assert.DoesNotContain("(ConnectionPage)", host.WaitFor("(MainForm)"));
        }
    }
}
