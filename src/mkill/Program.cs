/*
 * Ends running processes, either by numeric id with --pid or by name, and reports each kill
 * attempt on the console. For a name, it kills only when exactly one process matches or when --all
 * is given. Errors thrown inside Main are caught once, printed, and followed by the usage text
 * from Help.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace mkill {
	internal class Program {
		private static void Main(string[] args) {
			// Zero or more than two arguments show usage and exit without touching any process.
			if (args == null || args.Length == 0 || args.Length > 2) {
				Help();
				return;
			}
			try {
				int pid = -1;
				string name = "";
				bool all = false;
				if (args[0].ToLower() == "--pid") {
					if (args.Length > 1 && int.TryParse(args[1], out pid)) {
						bool found = false;
						foreach (var p in Process.GetProcesses()) {
							if (p.Id == pid) {
								Console.Write($"Killing process {pid} ({p.ProcessName})... ");
								try {
									// found is set before Kill, so a failed kill still suppresses
									// the not-found message.
									found = true;
									p.Kill();
									Console.WriteLine("Success.");
									break;
								}
								catch (Exception ex) {
									Console.WriteLine($"Failed: {ex.Message}");
								}
							}
						}
						if (!found) {
							Console.WriteLine($"Process id {pid} not found.");
						}
					}
					else {
						throw new Exception("Argument 2 not specified or is not a process id.");
					}
				}
				else {
					name = args[0];
					// Any second argument other than --all (case-insensitive) is ignored.
					all = args.Length > 1 && args[1].ToLower() == "--all";
					Process[] processes = Process.GetProcessesByName(name);
					if (processes.Length == 0) {
						Console.WriteLine($"Process name \"{name}\" not found.");
					}
					else if (processes.Length == 1 || all) {
						foreach (Process p in processes) {
							Console.Write($"Killing process {p.Id} ({p.ProcessName})... ");
							try {
								p.Kill();
								Console.WriteLine("Success.");
							}
							catch (Exception ex) {
								Console.WriteLine($"Failed: {ex.Message}");
							}
						}
					}
					else {
						// Caught below, which prints this message and then the usage text.
						throw new Exception($"Kill failed: More than 1 process \"{name}\" exists and --all was not specified.");
					}
				}

			}
			catch (Exception e) {
				Console.WriteLine(e.Message);
				Help();
			}
		}

		static void Help() {
			// ToString(2) shows only the major and minor version parts.
			Console.WriteLine($"mkill - process kill utility v{Assembly.GetEntryAssembly().GetName().Version.ToString(2)}");
			Console.WriteLine("Usage:");
			Console.WriteLine("mkill --pid processid");
			Console.WriteLine("mkill name [--all]  NOTE: Specify name without .exe extension!");
			Console.WriteLine("--all will kill all processes with that name of more than one exists");
			Console.WriteLine("If more than one process exists and --all is not specified, an error occurs.");
		}
	}
}
