/*
 * Holds relative image paths as compile-time constants; each _R2 entry points at the same file as
 * its _R1 twin.
 */
namespace Pridabex.Services.Client.Resources {

    class ConstResources {
        public const string _IMGNOSERVER = "../Resources/Img/ic_noServer.png";
        public const string _IMGNOWIFI = "../Resources/Img/ic_noWifi.png";
        public const string _IMGSUPPORT = "../Resources/Img/ic_Support_Green.png";
        /// <summary>
        /// The R2 variants climb one more "../" level than R1, so they resolve the same image from
        /// a location nested one folder deeper.
        /// </summary>
        public const string _IMGBAGPRODUCTLIST_R1 = "../Resources/Img/ic_BagProductList.png";
        public const string _IMGBAGPRODUCTLIST_R2 = "../../Resources/Img/ic_BagProductList.png";
        public const string _CATALOGSUPPORT_R1 = "../Resources/Img/ic_CatalogSupport.png";
        public const string _CATALOGSUPPORT_R2 = "../../Resources/Img/ic_CatalogSupport.png";


        public const string _CATALOGSMS_R1 = "../Resources/Img/ic_CatalogSms.png";
        public const string _CATALOGSMS_R2 = "../../Resources/Img/ic_CatalogSms.png";
    }
}
