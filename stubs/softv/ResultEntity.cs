// Stand-in for the billing program's (softv) entity that ZenviRo.functions returns to its host.
namespace softv.Entities
{
    public class ResultEntity
    {
        public long? IdResult { get; set; }
        public string Message { get; set; }
        public string urlReporte { get; set; }
    }
}
