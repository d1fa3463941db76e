/*
 * Configures the global logger from command-line arguments, then writes three events of rising
 * level.
 */
#:project ../src/BelteLin.Serilog.csproj
#:package Microsoft.Extensions.Configuration.CommandLine@10.0.0
#:property PublishAot=false
using BelteLin.Serilog;
using Microsoft.Extensions.Configuration;
using Serilog;

var configuration = new ConfigurationBuilder().AddCommandLine(args).Build();
SerilogClient.CreatSerilog(configuration);
Log.Information("Started {Version}", 1);
Log.Warning("Stock low for {Sku}", "A-1");
Log.Error("Order {OrderId} failed", 2);
// Flushes buffered events before exit.
Log.CloseAndFlush();
