using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
using CyreTo;
using Instrument;
using Seltetec.Componentes;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// The USB file manager on the host stand-in, connected to the instrument stand-in whose USB stick is
    /// a folder: browse, enter and leave a folder, read, export, create a folder, delete, no stick, and a
    /// second visit.
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class UsbFileManagerTests : IDisposable
    {
        readonly Host host = new Host();
        readonly InstrumentServer instrument;
        readonly string stick = Path.Combine(Path.GetTempPath(), "landabex-usb-" + Guid.NewGuid().ToString("N"));
        readonly byte[] contenido = Enumerable.Range(0, 2500).Select(i => (byte)('a' + i % 26)).ToArray();

        public UsbFileManagerTests(LoopbackFixture _fixture)
        {
            Directory.CreateDirectory(Path.Combine(stick, "SUB"));
            File.WriteAllText(Path.Combine(stick, "SUB", "IN.TXT"), "inside");
            File.WriteAllBytes(Path.Combine(stick, "B.TXT"), contenido);
            File.WriteAllBytes(Path.Combine(stick, "EMPTY.TXT"), new byte[0]);
            instrument = new InstrumentServer(new InstrumentOptions { UsbFolder = stick });
            instrument.Start();
        }

        public void Dispose()
        {
            // Leaving the screen ends its USB session, as a user going home does.
            host.Do("tap home");
            host.Stop();
            CYMEVIA700Core.CYMEVIADevice.CloseConnectionByUser();
            instrument.Stop();
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = true;
            System.Threading.Thread.Sleep(50);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = false;
            try { Directory.Delete(stick, true); } catch (IOException) { }
        }

        /// <summary>Starts the app, connects it to the instrument and opens the USB file manager at the stick's root.</summary>
        string OpenFileManager()
        {
            StartConnected();
            return OpenAgain();
        }

        void StartConnected()
        {
            host.Start();
            host.WaitFor("Execute test (disabled)");
            Connect();
            host.WaitFor("button: USB file manager\n", 20000);
        }

        string OpenAgain()
        {
            host.Do("tap USB file manager");
            return host.WaitFor("USB: /", 10000);
        }

        void Connect()
        {
            // TODO: through the connection page once the connect job lands.
            var mvc = typeof(LANDABEX.App).Assembly.GetType("ObleLix.MVC");
            var f = mvc.GetField("controladorConexion", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object conexion = null;
            for (int i = 0; i < 100 && (conexion = f.GetValue(null)) == null; i++) System.Threading.Thread.Sleep(50);
            var m = conexion.GetType().GetMethod("FuncionArranqueDevice", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Assert.True((bool)m.Invoke(conexion, new object[] { "127.0.0.1" }));
        }

        /// <summary>Waits until the text has left the screen.</summary>
        string WaitGone(string text)
        {
            for (int i = 0; i < 200; i++)
            {
                string screen = host.Screen();
                if (!screen.Contains(text)) return screen;
                System.Threading.Thread.Sleep(50);
            }
            throw new TimeoutException(text + " still shown:\n" + host.Screen());
        }

        /// <summary>Picks the listing row that starts with the name.</summary>
        void Pick(string name)
        {
            Match row = Regex.Match(host.Screen(), @"^(\d+) row: " + Regex.Escape(name) + " ", RegexOptions.Multiline);
            Assert.True(row.Success, name + " not listed:\n" + host.Screen());
            host.Do("pick " + row.Groups[1].Value);
        }

        [Fact]
        public void Browse_ListsFoldersThenFilesWithSizes()
        {
            OpenFileManager();

            string screen = host.WaitFor("row: SUB | <DIR>");
            Assert.Contains("row: B.TXT | 2500 bytes.", screen);
            Assert.Contains("row: EMPTY.TXT | 0 bytes.", screen);
            Assert.True(screen.IndexOf("row: SUB") < screen.IndexOf("row: B.TXT"));
        }

        [Fact]
        public void EnterAndLeaveFolder_ShowsItsPathAndEntries()
        {
            OpenFileManager();
            host.WaitFor("row: SUB | <DIR>");

            Pick("SUB");
            host.Do("tap Open");
            host.WaitFor("label: USB: /SUB");
            Assert.DoesNotContain("row: B.TXT", host.WaitFor("row: IN.TXT | 6 bytes."));

            host.Do("tap Up");
            host.WaitFor("row: B.TXT");
            Assert.Contains("label: USB: /\n", host.WaitFor("label: USB: /\n"));
        }

        [Fact]
        public void ReadFile_ArrivesWholeIsShownAndKept()
        {
            OpenFileManager();
            host.WaitFor("row: B.TXT");

            Pick("B.TXT");
            host.Do("tap Open");

            Assert.Contains("abcdefghijklmnopqrstuvwxyzabcdef", host.WaitFor("File viewer"));
            host.Do("tap Ok");
            host.WaitFor("B.TXT: 2500 bytes read.");
            Assert.Equal(contenido, File.ReadAllBytes(Path.Combine(UtilPath.FileManagerPath, "B.TXT")));
        }

        [Fact]
        public void ReadEmptyFile_EndsAndTheNextReadStillWorks()
        {
            OpenFileManager();
            host.WaitFor("row: EMPTY.TXT");

            Pick("EMPTY.TXT");
            host.Do("tap Open");
            host.WaitFor("File viewer");
            host.Do("tap Ok");
            host.WaitFor("EMPTY.TXT: 0 bytes read.");

            Pick("B.TXT");
            host.Do("tap Open");
            host.WaitFor("File viewer");
            host.Do("tap Ok");
            host.WaitFor("B.TXT: 2500 bytes read.");
        }

        [Fact]
        public void ExportFile_IsCopiedToTheStick()
        {
            byte[] datos = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            OpenFileManager();
            File.WriteAllBytes(Path.Combine(UtilPath.FileManagerPath, "C.BIN"), datos);
            host.WaitFor("row: B.TXT");

            host.Do("tap Export");
            host.WaitFor("Export to the USB stick");
            host.Do("answer C.BIN");

            host.WaitFor("row: C.BIN | 3000 bytes.");
            Assert.Equal(datos, File.ReadAllBytes(Path.Combine(stick, "C.BIN")));
        }

        [Fact]
        public void CreateFolder_AppearsInTheListing()
        {
            OpenFileManager();
            host.WaitFor("row: B.TXT");

            host.Do("tap New folder");
            Match entry = Regex.Match(host.WaitFor("Enter new directory name"), @"^(\d+) entry:", RegexOptions.Multiline);
            host.Do("type " + entry.Groups[1].Value + " NEW");
            host.Do("tap Ok");

            host.WaitFor("row: NEW | <DIR>");
            Assert.True(Directory.Exists(Path.Combine(stick, "NEW")));
        }

        [Fact]
        public void Delete_RemovesAFileAndShowsTheInstrumentsRefusal()
        {
            OpenFileManager();
            host.WaitFor("row: B.TXT");

            Pick("SUB");
            host.Do("tap Delete");
            host.WaitFor("Delete SUB from the USB stick?");
            host.Do("answer Yes");
            host.WaitFor("Directory not empty");

            Pick("B.TXT");
            host.Do("tap Delete");
            host.WaitFor("Delete B.TXT from the USB stick?");
            host.Do("answer Yes");

            Assert.Contains("row: SUB", WaitGone("row: B.TXT"));
            Assert.False(File.Exists(Path.Combine(stick, "B.TXT")));
        }

        [Fact]
        public void NoStick_ShowsTheMessageUntilOneIsPluggedIn()
        {
            instrument.SetUsbPlugged(false);
            StartConnected();

            host.Do("tap USB file manager");
            Assert.DoesNotContain("row:", host.WaitFor("No USB stick in the instrument."));

            instrument.SetUsbPlugged(true);
            host.WaitFor("row: SUB | <DIR>");
            instrument.SetUsbPlugged(false);
            Assert.DoesNotContain("row:", host.WaitFor("No USB stick in the instrument."));
        }

        [Fact]
        public void SecondVisit_AfterClosingTheScreen_ListsAgain()
        {
            OpenFileManager();
            host.WaitFor("row: B.TXT");
            host.Do("tap Close");
            host.WaitFor("(MainForm)");

            OpenAgain();
            host.WaitFor("row: B.TXT");
        }
    }
}
