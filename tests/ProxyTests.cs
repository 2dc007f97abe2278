/*
 * Tests run Host.exe under mono in a throwaway copy of its build folder and read what it prints.
 * The first run must build the proxy DLL from ProxyDllTemplate.tpl and print each of the four call
 * names followed by Names. Later runs rebuild only when the template's write time is after the
 * DLL's. A missing template makes the run fail with NullReferenceException, and uncompilable
 * source makes it fail with a compile error message.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class ProxyTests : IDisposable
{
	const string Dll = "16985cdf2f5042a7ac46787afd7159a8_Proxy.dll";
	const string Names = " RStO12_Tafel_3_Zeile_4_V2020_1 16985cdf2f5042a7ac46787afd7159a8 13.0.1361.0";

	readonly System.Collections.Generic.List<string> dirs = new();

	public void Dispose()
	{
		// Every folder made by FreshHost is removed, along with its contents.
		foreach (string dir in dirs)
			Directory.Delete(dir, true);
	}

	// A copy of the built host folder (stubs/Host/bin/<configuration>/net48), with no proxy compiled yet.
	string FreshHost()
	{
		var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
		// For a base of root/tests/bin/Debug/netX, four Parents reach root and Parent.Name is
		// Debug, giving root/stubs/Host/bin/Debug/net48.
		string host = Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "stubs", "Host", "bin", output.Parent.Name, "net48");
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		dirs.Add(dir);
		// Files whose names start with the DLL name are skipped, so the copy has no compiled
		// proxy.
		foreach (string file in Directory.GetFiles(host))
			if (!Path.GetFileName(file).StartsWith(Dll))
				File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
		return dir;
	}

	static (int Exit, string Out, string Err) Run(string dir)
	{
		var start = new ProcessStartInfo("mono", "Host.exe") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
		using var process = Process.Start(start);
		// Reading stderr asynchronously while stdout is read keeps a full stderr pipe from
		// stalling the child.
		var err = process.StandardError.ReadToEndAsync();
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return (process.ExitCode, output, err.Result);
	}

	[Fact]
	public void FirstLoadCompilesTheProxyAndForwardsTheFourCalls()
	{
		string dir = FreshHost();
		var run = Run(dir);
		Assert.Equal(0, run.Exit);
		Assert.Equal(new[] { "GetLogicalNames" + Names, "GetInputParameters" + Names, "GetOutputParameters" + Names, "Draw" + Names },
			run.Out.Split('\n', StringSplitOptions.RemoveEmptyEntries));
		Assert.True(File.Exists(Path.Combine(dir, Dll)));
	}

	[Fact]
	public void TheProxyIsCompiledAgainOnlyWhenTheTemplateIsNewer()
	{
		string dir = FreshHost(), template = Path.Combine(dir, "ProxyDllTemplate.tpl"), dll = Path.Combine(dir, Dll);
		string source = File.ReadAllText(template);
		Assert.Equal(0, Run(dir).Exit);

		File.WriteAllText(template, source.Replace("call + \" ", "\"newer \" + call + \" "));
		// A write time one minute after the DLL's forces a rebuild, so the inserted "newer "
		// prefix appears.
		File.SetLastWriteTime(template, File.GetLastWriteTime(dll).AddMinutes(1));
		string newer = Run(dir).Out;
		Assert.Contains("newer Draw" + Names, newer);

		File.WriteAllText(template, source.Replace("call + \" ", "\"older \" + call + \" "));
		// An older write time must not trigger a rebuild, so the output matches the previous run.
		File.SetLastWriteTime(template, File.GetLastWriteTime(dll).AddMinutes(-1));
		Assert.Equal(newer, Run(dir).Out);
	}

	[Fact]
	public void AMissingTemplateLeavesTheCallsUnboundAndABadOneFailsToCompile()
	{
		string dir = FreshHost();
		Assert.Equal(0, Run(dir).Exit);
		File.Delete(Path.Combine(dir, "ProxyDllTemplate.tpl"));
		var missing = Run(dir);
		Assert.NotEqual(0, missing.Exit);
		Assert.Contains("NullReferenceException", missing.Err);

		// A new copy has no built proxy, so the invalid template must be compiled.
		dir = FreshHost();
		File.WriteAllText(Path.Combine(dir, "ProxyDllTemplate.tpl"), "not C#");
		var bad = Run(dir);
		Assert.NotEqual(0, bad.Exit);
		Assert.Contains("Failed to compile assembly from source!", bad.Err);
	}
}
