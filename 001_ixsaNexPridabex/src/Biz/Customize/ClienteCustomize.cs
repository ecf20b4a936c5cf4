/*
 * Registered for the Cliente table. Client writes need no extra step here, so the base hooks,
 * which do nothing, apply.
 */
namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class ClienteCustomize : TableCustomize
    {
        public ClienteCustomize()
            : base("Cliente")
        {
        }
    }
}
