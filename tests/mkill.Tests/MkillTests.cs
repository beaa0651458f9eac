/*
 * Runs the mkill tool end to end: Run launches mkill.dll through dotnet and returns its captured
 * standard output, which the tests check for expected text. Start launches sleep copies from a
 * per-instance temp directory for 60 seconds and records them, so Dispose can kill any that
 * survive and then delete the directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace mkill {
	// Each test starts copies of /bin/sleep under a name of its own, and points mkill only at those.
	public class MkillTests : IDisposable {
		readonly string dir = Directory.CreateTempSubdirectory("mkill").FullName;
		/// <summary>
		/// The N format gives hex digits without hyphens, so the name is mk plus 10 hex characters.
		/// </summary>
		readonly string name = "mk" + Guid.NewGuid().ToString("N")[..10];
		readonly List<Process> started = new List<Process>();

		Process Start() {
			string path = Path.Combine(dir, name);
			// Later calls reuse the copy, so several processes in one test share one name.
			if (!File.Exists(path)) {
				File.Copy("/bin/sleep", path);
			}
			var p = Process.Start(path, "60");
			started.Add(p);
			return p;
		}

		static string Run(params string[] args) {
			var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "mkill.dll"));
			foreach (string a in args) {
				info.ArgumentList.Add(a);
			}
			using var p = Process.Start(info);
			// Output is read to the end before waiting, so a full pipe cannot stall the child
			// before it exits.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}

		public void Dispose() {
			foreach (var p in started) {
				if (!p.HasExited) {
					p.Kill();
				}
			}
			Directory.Delete(dir, true);
		}

		[Fact]
		public void KillsByPid() {
			var p = Start();
			Assert.Contains($"Killing process {p.Id} ({name})... Success.", Run("--pid", p.Id.ToString()));
			Assert.True(p.WaitForExit(5000));
		}

		[Fact]
		public void KillsTheOneProcessOfAName() {
			var p = Start();
			Assert.Contains($"Killing process {p.Id} ({name})... Success.", Run(name));
			Assert.True(p.WaitForExit(5000));
		}

		[Fact]
		public void RefusesManyOfANameWithoutAllAndKillsThemWithIt() {
			var a = Start();
			var b = Start();
			string output = Run(name);
			Assert.Contains($"More than 1 process \"{name}\" exists", output);
			Assert.Contains("Usage:", output);
			// The 500 ms wait confirms that both sleeps survived the refused call.
			Assert.False(a.WaitForExit(500) || b.HasExited);
			Run(name, "--all");
			Assert.True(a.WaitForExit(5000) && b.WaitForExit(5000));
		}

		[Theory]
		[InlineData("", "mkill - process kill utility v1.0")]
		[InlineData("--pid abc", "Argument 2 not specified or is not a process id.")]
		[InlineData("--pid 2147483647", "Process id 2147483647 not found.")]
		[InlineData("mknosuchprocess", "Process name \"mknosuchprocess\" not found.")]
		public void ReportsMistakes(string args, string expected) {
			// Splitting drops empty entries, so the empty case runs mkill with no arguments.
			Assert.Contains(expected, Run(args.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
		}
	}
}
