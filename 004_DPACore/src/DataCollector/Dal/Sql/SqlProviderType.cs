/*
 * Names the two SQL provider families; EfCore is 0 and so is the default.
 */
namespace DPA.Core.DataCollector.Dal.Sql
{
    public enum SqlProviderType
    {
        EfCore,
        SqlClient
    }
}
