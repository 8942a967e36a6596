/*
 * Launches Program.exe as a separate process through the executable named by the MONO32 variable,
 * feeding keys on standard input and reading its standard error. Each test waits up to ten seconds
 * for exit, kills a process that has not exited, then checks the exit code and the messages it
 * wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The program's own start, run as its own 32-bit process (MONO32, set by test.sh).
public class StartTests
{
    static Process Start()
    {
        // UseShellExecute must be false for the input and error streams to be redirected.
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("MONO32"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program.exe"))
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardError = true,
        };
        return Process.Start(start);
    }

    [Fact]
    public void EscapeQuitsAfterTheWindowDeviceAndFrames()
    {
        using var program = Start();
        // Half a second of running before Escape lets the program take more than two clock
        // readings.
        System.Threading.Thread.Sleep(500);
        program.StandardInput.Write('\u001b');
        program.StandardInput.Flush();
        bool exited = program.WaitForExit(10000);
        if (!exited) program.Kill();
        Assert.True(exited);
        string told = program.StandardError.ReadToEnd();
        Assert.Equal(0, program.ExitCode);
        Assert.Contains("window made: \"Program\" 640x480", told);
        Assert.Contains("device made", told);
        // With no match the captured group is empty and int.Parse throws, failing the test.
        int readings = int.Parse(Regex.Match(told, "window destroyed: \"Program\" after (\\d+) clock readings").Groups[1].Value);
        Assert.True(readings > 2, told);
    }

    [Fact]
    public void EscapeAfterMoreKeysThanTheQueueHoldsStillQuits()
    {
        using var program = Start();
        program.StandardInput.Write(new string('a', 150) + "\u001b");
        program.StandardInput.Flush();
        bool exited = program.WaitForExit(10000);
        if (!exited) program.Kill();
        Assert.True(exited);
        Assert.Equal(0, program.ExitCode);
    }

    [Fact]
    public void AnotherKeyLeavesItRunningUntilTheInputEnds()
    {
        using var program = Start();
        program.StandardInput.Write("a");
        program.StandardInput.Flush();
        bool exitedEarly = program.WaitForExit(1500);
        // Closing input comes before the assertion so a still-running program sees its input end
        // and exits.
        program.StandardInput.Close();
        Assert.False(exitedEarly);
        Assert.True(program.WaitForExit(10000));
        Assert.Equal(0, program.ExitCode);
        Assert.Contains("window destroyed", program.StandardError.ReadToEnd());
    }
}
