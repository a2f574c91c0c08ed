/*
 * Launches the server executable under mono with a port, user admin and a password, then blocks
 * until the process prints its first line or 30 seconds pass. Standard input is redirected but
 * never written, which keeps it open so the server stays up; Dispose kills the process and waits
 * for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace KAcMaproBD.Tests
{
    /// <summary>
    /// Runs the application server stand-in under Mono on a loopback port until disposed.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string Puerto;
        Process proceso;

        public Servidor(string clave, string puerto)
        {
            Puerto = puerto;
            proceso = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppContext.BaseDirectory, "AppServer", "AppServer.exe") + " " + puerto + " admin " + clave)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            var escuchando = new TaskCompletionSource<bool>();
            // Only the first event counts. A null Data means output closed before any line was
            // printed, so startup fails.
            proceso.OutputDataReceived += (sender, e) => escuchando.TrySetResult(e.Data != null);
            proceso.BeginOutputReadLine();
            if (!(escuchando.Task.Wait(TimeSpan.FromSeconds(30)) && escuchando.Task.Result))
                throw new Exception("the server stand-in did not start");
        }

        public static string PuertoLibre()
        {
            // Port 0 lets the system choose a free loopback port, which Stop releases for the
            // server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return puerto.ToString();
        }

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }
    }
}
