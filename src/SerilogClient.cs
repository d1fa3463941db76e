/*
 * Builds the process-wide Serilog logger from the "Project" configuration section, filling any
 * empty setting with a built-in default first. Events at Warning or above go to three places: the
 * console as Elasticsearch-style JSON, an Elasticsearch sink, and a local JSON file. Each event
 * carries an AppName property. The result is also stored in the static Log.Logger, so each call
 * replaces the previous global logger.
 */
using System;
using System.Reflection;
using Elasticsearch.Net;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Sinks.Elasticsearch;

namespace BelteLin.Serilog;

public class SerilogClient
{
    public static ILogger CreatSerilog(IConfiguration configuration)
    {
        var elastic = new SerilogConfig();
        // Bind fills only the properties whose names match keys in the section; missing keys stay
        // null, and the defaults below cover that.
        configuration.GetSection("Project").Bind(elastic);
        elastic.Log_EsUri = !string.IsNullOrEmpty(elastic.Log_EsUri) ? elastic.Log_EsUri : "http://203.0.113.10:9200";
        // GetEntryAssembly names the service that logs, so the AppName tag falls back to it.
        elastic.Name = string.IsNullOrEmpty(elastic.Name) ? Assembly.GetEntryAssembly().GetName().Name : elastic.Name;
        elastic.Log_EsUser = string.IsNullOrEmpty(elastic.Log_EsUser) ? "elastic" : elastic.Log_EsUser;
        elastic.Log_EsPwd = string.IsNullOrEmpty(elastic.Log_EsPwd) ? "<elasticsearch-password>" : elastic.Log_EsPwd;

        Log.Logger = new LoggerConfiguration()
            .Enrich.FromLogContext()
            .MinimumLevel.Warning()
            .WriteTo.Console(new global::Serilog.Formatting.Elasticsearch.ElasticsearchJsonFormatter()).WriteTo
            .Elasticsearch(new ElasticsearchSinkOptions(new Uri(elastic.Log_EsUri))
            {
                ModifyConnectionSettings = (connectionSettings) =>
                {
                    // The defaults above make both credentials non-empty, so basic authentication
                    // is always applied when the logger comes from this method.
                    if (!string.IsNullOrEmpty(elastic.Log_EsUser) && !string.IsNullOrEmpty(elastic.Log_EsPwd))
                    {
                        connectionSettings.BasicAuthentication(elastic.Log_EsUser, elastic.Log_EsPwd);
                    }

                    return connectionSettings;
                },
                AutoRegisterTemplate = true,
                FailureCallback = e => Console.WriteLine("Serilog Unable to submit event " + e.MessageTemplate),
                EmitEventFailure = EmitEventFailureHandling.WriteToSelfLog |
                                   EmitEventFailureHandling.RaiseCallback,
            }).WriteTo
            .File(new global::Serilog.Formatting.Json.JsonFormatter(), "./failures.txt")
            .Enrich.WithProperty("AppName", elastic.Name)
            .CreateLogger();
        // Returns the same instance just assigned to Log.Logger.
        return Log.Logger;
    }
}
