/*
 * Runs the app's USB file manager against an instrument whose USB stick is a temporary folder
 * named with a new GUID. The folder is filled in the constructor with SUB/IN.TXT, B.TXT and
 * EMPTY.TXT. Tests issue host commands, then check the listing rows on screen and the files on
 * disk. Helpers wait for enabled buttons, pick rows by name and poll until text leaves the screen.
 * `Dispose` closes the screen, stops the app and instrument, and removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
using CyreTo;
using Instrument;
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
        InstrumentServer instrument;
        /// <summary>
        /// A fresh name per instance; xUnit builds one instance per test, so no two tests share a
        /// stick folder.
        /// </summary>
        readonly string stick = Path.Combine(Path.GetTempPath(), "landabex-usb-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Byte i is 'a' + i % 26, so the alphabet repeats: 96 full runs plus "abcd" in 2500 bytes.
        /// </summary>
        readonly byte[] contenido = Enumerable.Range(0, 2500).Select(i => (byte)('a' + i % 26)).ToArray();

        public UsbFileManagerTests(LoopbackFixture _fixture)
        {
            Directory.CreateDirectory(Path.Combine(stick, "SUB"));
            File.WriteAllText(Path.Combine(stick, "SUB", "IN.TXT"), "inside");
            File.WriteAllBytes(Path.Combine(stick, "B.TXT"), contenido);
            // A zero-length file, used to check that an empty read finishes.
            File.WriteAllBytes(Path.Combine(stick, "EMPTY.TXT"), new byte[0]);
        }

        public void Dispose()
        {
            // Leaving the screen ends its USB session, as a user closing it does.
            if (!host.Screen().Contains("(FormUSBFileManager)")) host.Do("tap home");
            // Uses `host.Do` without checking the reply, so cleanup does not fail when the tap
            // hits nothing.
            host.Do("tap Close");
            ConnectionTests.Stop(host, instrument);
            // Only `IOException` is swallowed; any other failure to delete the folder still fails
            // the test.
            try { Directory.Delete(stick, true); } catch (IOException) { }
        }

        /// <summary>Starts the app connected to the instrument (its stick is the folder) on the main menu.</summary>
        void StartConnected()
        {
            instrument = ConnectionTests.StartConnected(host, new InstrumentOptions { UsbFolder = stick });
        }

        /// <summary>Opens the USB file manager from the main menu and waits for the stick's root.</summary>
        string OpenFileManager()
        {
            host.Do("tap USB file manager");
            // The trailing "\n" makes the path match only the root "/", not a subfolder.
            return host.WaitFor("label: USB: /\n", 10000);
        }

        /// <summary>Waits until the text has left the screen.</summary>
        string WaitGone(string text)
        {
            // Polls up to 200 times at 50 ms, about 10 s, and returns the first screen without the
            // text.
            for (int i = 0; i < 200; i++)
            {
                string screen = host.Screen();
                if (!screen.Contains(text)) return screen;
                System.Threading.Thread.Sleep(50);
            }
            throw new TimeoutException(text + " still shown:\n" + host.Screen());
        }

        /// <summary>Taps the screen's button once it is enabled (after each listing the path is asked for first).</summary>
        void Tap(string button)
        {
            // The "\n" after the name matches only the enabled button, because a disabled one
            // reads "name (disabled)".
            host.WaitFor("button: " + button + "\n");
            host.Do("tap " + button);
        }

        /// <summary>Picks the listing row that starts with the name.</summary>
        void Pick(string name)
        {
            // Multiline `^` anchors at each screen line, and the escaped name must be followed by
            // a space, so "B.TXT" matches "B.TXT | ..." but not a longer name that starts the
            // same.
            Match row = Regex.Match(host.Screen(), @"^(\d+) row: " + Regex.Escape(name) + " ", RegexOptions.Multiline);
            Assert.True(row.Success, name + " not listed:\n" + host.Screen());
            host.Do("pick " + row.Groups[1].Value);
        }

        [Fact]
        public void Browse_ListsFoldersThenFilesWithSizes()
        {
            StartConnected();
            OpenFileManager();

            // Waits for the folder row before checking the file rows and their order.
            string screen = host.WaitFor("row: SUB | <DIR>");
            Assert.Contains("row: B.TXT | 2500 bytes.", screen);
            Assert.Contains("row: EMPTY.TXT | 0 bytes.", screen);
            Assert.True(screen.IndexOf("row: SUB") < screen.IndexOf("row: B.TXT"));
        }

        [Fact]
        public void EnterAndLeaveFolder_ShowsItsPathAndEntries()
        {
            StartConnected();
            OpenFileManager();
            host.WaitFor("row: SUB | <DIR>");

            Pick("SUB");
            Tap("Open");
            host.WaitFor("label: USB: /SUB");
            // IN.TXT holds "inside", hence 6 bytes; no root file may remain listed.
            Assert.DoesNotContain("row: B.TXT", host.WaitFor("row: IN.TXT | 6 bytes."));
            // The new listing starts with nothing selected.
            Tap("Open");
            host.WaitFor("Select a file or folder.");

            Tap("Up");
            host.WaitFor("row: B.TXT");
            Assert.Contains("label: USB: /\n", host.WaitFor("label: USB: /\n"));
        }

        [Fact]
        public void ReadFile_ArrivesWholeIsShownAndKept()
        {
            StartConnected();
            OpenFileManager();
            host.WaitFor("row: B.TXT");

            Pick("B.TXT");
            Tap("Open");

            // The viewer shows the start of the content, the alphabet and then "abcdef".
            Assert.Contains("abcdefghijklmnopqrstuvwxyzabcdef", host.WaitFor("File viewer"));
            host.Do("tap Ok");
            host.WaitFor("B.TXT: 2500 bytes read.");
            // The whole file is kept byte for byte under the app's file manager folder.
            Assert.Equal(contenido, File.ReadAllBytes(Path.Combine(UtilPath.FileManagerPath, "B.TXT")));
        }

        [Fact]
        public void ReadEmptyFile_EndsAndTheNextReadStillWorks()
        {
            StartConnected();
            OpenFileManager();
            host.WaitFor("row: EMPTY.TXT");

            Pick("EMPTY.TXT");
            Tap("Open");
            host.WaitFor("File viewer");
            host.Do("tap Ok");
            host.WaitFor("EMPTY.TXT: 0 bytes read.");

            // A full read right after the empty one must still arrive whole.
            Pick("B.TXT");
            Tap("Open");
            host.WaitFor("File viewer");
            host.Do("tap Ok");
            host.WaitFor("B.TXT: 2500 bytes read.");
        }

        [Fact]
        public void ExportFile_IsCopiedToTheStick()
        {
            // The cast to byte wraps at 256, so the 3000 bytes run 0 to 255 and repeat.
            byte[] datos = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            StartConnected();
            OpenFileManager();
            // Written to the app's local folder after the manager opens; the name given in the
            // dialog below selects it.
            File.WriteAllBytes(Path.Combine(UtilPath.FileManagerPath, "C.BIN"), datos);
            host.WaitFor("row: B.TXT");

            Tap("Export");
            host.WaitFor("Export to the USB stick");
            host.Do("answer C.BIN");

            host.WaitFor("row: C.BIN | 3000 bytes.");
            Assert.Equal(datos, File.ReadAllBytes(Path.Combine(stick, "C.BIN")));
        }

        [Fact]
        public void CreateFolder_AppearsInTheListing()
        {
            StartConnected();
            OpenFileManager();
            host.WaitFor("row: B.TXT");

            Tap("New folder");
            // The number of the dialog's text entry, taken from its "<number> entry:" line.
            Match entry = Regex.Match(host.WaitFor("Enter new directory name"), @"^(\d+) entry:", RegexOptions.Multiline);
            host.Do("type " + entry.Groups[1].Value + " NEW");
            host.Do("tap Ok");

            host.WaitFor("row: NEW | <DIR>");
            Assert.True(Directory.Exists(Path.Combine(stick, "NEW")));
        }

        [Fact]
        public void Delete_RemovesAFileAndShowsTheInstrumentsRefusal()
        {
            StartConnected();
            OpenFileManager();
            host.WaitFor("row: B.TXT");

            Pick("SUB");
            Tap("Delete");
            host.WaitFor("Delete SUB from the USB stick?");
            host.Do("answer Yes");
            // SUB still holds IN.TXT, so the instrument refuses and its message is shown.
            host.WaitFor("Directory not empty");

            Pick("B.TXT");
            Tap("Delete");
            host.WaitFor("Delete B.TXT from the USB stick?");
            host.Do("answer Yes");

            // `WaitGone` returns the screen once B.TXT has left it, and SUB must still be listed.
            Assert.Contains("row: SUB", WaitGone("row: B.TXT"));
            Assert.False(File.Exists(Path.Combine(stick, "B.TXT")));
        }

        [Fact]
        public void NoStick_ShowsTheMessageUntilOneIsPluggedIn()
        {
            StartConnected();
            // Unplugged before the screen opens, so the first visit finds no stick.
            instrument.SetUsbPlugged(false);

            host.Do("tap USB file manager");
            Assert.DoesNotContain("row:", host.WaitFor("No USB stick in the instrument."));

            instrument.SetUsbPlugged(true);
            // Plugging it in while the screen is open brings the listing without a new visit.
            host.WaitFor("row: SUB | <DIR>");
            instrument.SetUsbPlugged(false);
            Assert.DoesNotContain("row:", host.WaitFor("No USB stick in the instrument."));
        }

        [Fact]
        public void SecondVisit_AfterClosingTheScreen_ListsAgain()
        {
            StartConnected();
            OpenFileManager();
            host.WaitFor("row: B.TXT");
            // Closing returns to the main menu and ends the session; the second open must list
            // again.
            host.Do("tap Close");
            host.WaitFor("(MainForm)");

            OpenFileManager();
            host.WaitFor("row: B.TXT");
        }
    }
}
