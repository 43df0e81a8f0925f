// The device's console: dotnet run --project stubs/Device -- [PORT] [DATA_FOLDER] [COMMAND_FILE]
// (defaults: 5080, <temp>/ixvonix-phone, standard input).
// Starts the backend and the app, prints the screen, then runs each command line (standard input,
// or the file) and prints the screen after it.
using System;
using System.IO;

namespace IxvoNix.Device
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
			var data = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "ixvonix-phone");
			var input = args.Length > 2 ? new StreamReader(args[2]) : Console.In;
			Console.WriteLine("Server: http://127.0.0.1:" + port + "   data: " + Path.GetFullPath(data) + "   (help lists the commands)");
			var phone = Phone.Start(port, data);
			Console.Write(phone.Screen());
			string line;
			while ((line = input.ReadLine()) != null && line.Trim() != "quit")
			{
				if (args.Length > 2)
					Console.WriteLine("> " + line);
				Console.Write(phone.Run(line));
			}
			phone.Stop();
		}
	}
}
