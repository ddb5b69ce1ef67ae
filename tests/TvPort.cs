using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace LorviNo.Tests
{
    /// <summary>
    /// A TV board stand-in on the far end of a socat pseudo-terminal pair whose near end is
    /// linked as /dev/ttyUSB&lt;number&gt;, where the program's COM list finds it.
    /// </summary>
    public class TvPort : IDisposable
    {
        public readonly string Name;
        public readonly TVBoard.Board Board;
        private readonly string far;
        private readonly Process socat;

        public TvPort(int number, string version, string clientType, int projectId = 0)
        {
            Name = "/dev/ttyUSB" + number;
            far = Path.Combine(Path.GetTempPath(), "lorvi-board" + number);
            File.Delete(Name);
            File.Delete(far);
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Name + " pty,raw,echo=0,link=" + far) { UseShellExecute = false });
            for (int i = 0; i < 50 && !(File.Exists(Name) && File.Exists(far)); i++)
            {
                Thread.Sleep(100);
            }
            Board = new TVBoard.Board(far, version, clientType, projectId);
            Board.Start();
        }

        public void Dispose()
        {
            Board.Stop();
            Process.Start("kill", socat.Id.ToString()).WaitForExit();
            socat.WaitForExit(5000);
        }
    }
}
