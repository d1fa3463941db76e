/*
 * Holds the Elasticsearch logging settings bound from configuration.
 */
namespace BelteLin.Serilog;

public class SerilogConfig
{
    public string Name { get; set; }
    public string Log_EsUri { get; set; }
    public string Log_EsUser { get; set; }
    public string Log_EsPwd { get; set; }
}
