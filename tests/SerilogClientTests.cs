/*
 * Tests configuring the global logger from in-memory settings and checks which events reach the
 * console, a failures file and a stub Elasticsearch server run as a Python process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Extensions.Configuration;
using Serilog;
using Xunit;

namespace BelteLin.Serilog.Tests;

// One class, as the tests share Log.Logger and the console.
public class SerilogClientTests
{
    /// <summary>
    /// Points the Elasticsearch address at the given local port; the password setting stays null
    /// unless passed.
    /// </summary>
    static void Create(string port, string password = null) =>
        SerilogClient.CreatSerilog(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Project:Name"] = "Shop", ["Project:Log_EsUri"] = $"http://127.0.0.1:{port}", ["Project:Log_EsPwd"] = password,
        }).Build());

    [Fact]
    public void WarningsReachConsoleAndFailuresFileTaggedWithAppName()
    {
        // Removes earlier failures so the file check sees only this run.
        File.Delete("failures.txt");
        var console = new StringWriter();
        var stdout = Console.Out;
        // Captures console output; the original writer is kept to restore afterwards.
        Console.SetOut(console);
        Create("1");
        Log.Information("Order {OrderId} placed", 1);
        Log.Warning("Stock low for {Sku}", "A-1");
        // Flushing here writes queued events before the output is read.
        Log.CloseAndFlush();
        Console.SetOut(stdout);

        var output = console.ToString();
        Assert.Matches("\"messageTemplate\":\"Stock low for {Sku}\".*\"AppName\":\"Shop\"", output);
        // The information event is expected to be filtered out.
        Assert.DoesNotContain("Order {OrderId}", output);
        Assert.Contains("Serilog Unable to submit event Stock low for {Sku}", output);
        Assert.Matches("Stock low for {Sku}.*\"AppName\":\"Shop\"", File.ReadAllText("failures.txt"));
    }

    [Fact]
    public void WarningsAreIndexedInElasticsearchWithBasicSignIn()
    {
        var server = Process.Start(new ProcessStartInfo("python3", "../../../../stubs/elasticsearch.py 0 elastic secret")
        { RedirectStandardOutput = true });
        // The stub's first output line ends with its port, taken as the last space-separated word.
        Create(server.StandardOutput.ReadLine().Split(' ')[^1], "secret");
        Log.Warning("Stock low for {Sku}", "A-1");
        Log.CloseAndFlush();
        server.Kill();

        var output = server.StandardOutput.ReadToEnd();
        Assert.Contains("template serilog-events-template", output);
        Assert.Contains("Stock low for {Sku}", output);
    }
}
