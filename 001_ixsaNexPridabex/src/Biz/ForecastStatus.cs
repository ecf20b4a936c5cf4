/*
 * Forecast states Draft, Ready and Canceled, stored as 0, 1 and 2.
 */
namespace ixsaNex.Pridabex.Biz
{
    public enum ForecastStatus
    {
        Draft = 0,
        Ready = 1,
        Canceled = 2,
    }
}
