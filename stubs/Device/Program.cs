/*
 * Stand-in for the MVF measuring device. Opens the serial port named on the command line at
 * 19200 baud, no parity, 8 data bits, one stop bit, and until stopped writes one frame every 20 ms:
 * 'P', speed, measure (high, low), network (high, low), checksum (high, low), where measure is the
 * flow times 100 and checksum is (speed + measure + network) % 65536; speed and network are sent
 * as 0. The flow is a post-occlusion curve that repeats: rest, occlusion, release and hyperemia.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace MVF_Detector.Device
{
    public static class Program
    {
        private const int frameMilliseconds = 20;
        private const double restSeconds = 60;
        private const double occlusionSeconds = 30;
        private const double hyperemiaSeconds = 60;
        private static readonly Random noise = new Random();

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: dotnet run --project stubs/Device -- <serial port, e.g. COM3 or /dev/pts/3>");
                return 1;
            }
            SerialPort port = new SerialPort(args[0], 19200, Parity.None, 8, StopBits.One);
            port.Open();
            Stopwatch clock = Stopwatch.StartNew();
            string phase = "";
            for (long frame = 0; ; frame++)
            {
                while (clock.ElapsedMilliseconds < frame * frameMilliseconds)
                    Thread.Sleep(1);
                double t = frame * frameMilliseconds / 1000.0 % (restSeconds + occlusionSeconds + hyperemiaSeconds);
                string thisPhase = Phase(t);
                if (thisPhase != phase)
                {
                    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + "  " + thisPhase);
                    phase = thisPhase;
                }
                byte[] bytes = Frame(Flow(t) + noise.NextDouble() - 0.5);
                port.Write(bytes, 0, bytes.Length);
            }
        }

        private static string Phase(double t)
        {
            if (t < restSeconds)
                return "rest: flow near 20 for 60 s";
            if (t < restSeconds + occlusionSeconds)
                return "occlusion: flow near 1 for 30 s";
            return "release: hyperemia up to near 70, back to rest within a minute";
        }

        private static double Flow(double t)
        {
            if (t < restSeconds)
                return 20;
            if (t < restSeconds + occlusionSeconds)
                return 20 - 19 * Math.Min(t - restSeconds, 1);
            double s = t - restSeconds - occlusionSeconds;
            if (s < 4)
                return 1 + 69 * s / 4;
            return 20 + 50 * Math.Exp(-(s - 4) / 12);
        }

        private static byte[] Frame(double flow)
        {
            int speed = 0;
            int network = 0;
            int measure = (int)Math.Round(Math.Max(flow, 0) * 100);
            int checksum = (speed + measure + network) % 65536;
            return new byte[] { (byte)'P', (byte)speed, (byte)(measure >> 8), (byte)measure,
                (byte)(network >> 8), (byte)network, (byte)(checksum >> 8), (byte)checksum };
        }
    }
}
