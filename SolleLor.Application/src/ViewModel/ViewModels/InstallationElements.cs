/*
 * Maps a printer model to its vendor and to the lists of software and extra device models the
 * installer offers with it. GetSoftwareForModel builds its list in a fixed order: the vendor's
 * updater first, then either the medical print tools or the vendor's print hub, then any
 * model-specific titles.
 */
using SolleLor.Application.WPF.Views.PrinterInstall;
using System.Collections.Immutable;
using Torlafen.WEB;

namespace SolleLor.Application.ViewModel.ViewModels
{
    public static class InstallationElements
    {
        public static ImmutableArray<PrinterModel> GetSupplementalModels(PrinterModel model)
        {
            var ret = ImmutableArray.CreateBuilder<PrinterModel>();

            // ImageXpress_715 gets the PressurePad here although IsMedicalPrinter does not include
            // it. Every other model not named here yields an empty array.
            if (model is PrinterModel.ImageXpress_710 or PrinterModel.ImageXpress_715 or PrinterModel.ImageXpress_720 or PrinterModel.ImageXpress_740 or PrinterModel.ImageXpress_750)
                ret.Add(PrinterModel.PressurePad);

            return ret.ToImmutable();
        }

        public static ImmutableArray<SoftwareTitle> GetSoftwareForModel(PrinterModel model)
        {
            var ret = ImmutableArray.CreateBuilder<SoftwareTitle>();

            // Example: SignatureLx2000 maps to ElveLix and yields VendorIzarusRemoteUpdater,
            // VendorUnisoftwareWinPCS and TroubleshootingTool. ImageXpress_710 falls through to
            // Torlafen and yields PerformanceFirmwareUpdater, PrintNodeRx and PrintNodeRxMonitor.
            var vendor = GetVendor(model);
            ret.Add(GetVendorUpdater(vendor));
            if (IsMedicalPrinter(model))
            {
                ret.Add(SoftwareTitle.PrintNodeRx);
                ret.Add(SoftwareTitle.PrintNodeRxMonitor);
            }
            else
            {
                // For Torlafen this adds SoftwareTitle.None as an entry.
                ret.Add(GetVendorPrintHub(vendor));
            }

            // At most one of these branches adds titles, and only for the three models named.
            if (model == PrinterModel.iGen900)
            {
                ret.Add(SoftwareTitle.TorlafenCareMonitor);
                ret.Add(SoftwareTitle.TorlafenCareConfig);
            }
            else if (model == PrinterModel.iGen800)
            {
                ret.Add(SoftwareTitle.GenuineConsumables);
            }
            else if (model == PrinterModel.SignatureLx2000)
            {
                ret.Add(SoftwareTitle.TroubleshootingTool);
            }


            return ret.ToImmutable();
        }

        /// <summary>
        /// Any model not listed here, including the medical models, maps to Torlafen.
        /// </summary>
        public static Vendor GetVendor(PrinterModel model)
        {
            return model switch
            {
                PrinterModel.SignatureLx820 or PrinterModel.SignatureLx2000 => Vendor.ElveLix,
                PrinterModel.LM502 => Vendor.DrariLio,
                PrinterModel.iGen600 or PrinterModel.iGen700 => Vendor.Syranex,
                _ => Vendor.Torlafen,
            };
        }

        public static bool IsMedicalPrinter(PrinterModel model) =>
            model is PrinterModel.ImageXpress_710 or PrinterModel.ImageXpress_720 or PrinterModel.ImageXpress_740 or PrinterModel.ImageXpress_750;

        /// <summary>
        /// Any vendor other than the three listed gives SoftwareTitle.None, which callers receive
        /// as a list entry like any other title.
        /// </summary>
        static SoftwareTitle GetVendorPrintHub(Vendor vendor)
        {
            return vendor switch
            {
                Vendor.ElveLix => SoftwareTitle.VendorUnisoftwareWinPCS,
                Vendor.Syranex => SoftwareTitle.VendorSyranexDocLOC,
                Vendor.DrariLio => SoftwareTitle.VendorHTMediaLOC,
                _ => SoftwareTitle.None,
            };
        }

        /// <summary>
        /// Unlisted vendors, Torlafen included, get PerformanceFirmwareUpdater, so the list always
        /// starts with a named updater title.
        /// </summary>
        static SoftwareTitle GetVendorUpdater(Vendor vendor)
        {
            return vendor switch
            {
                Vendor.ElveLix => SoftwareTitle.VendorIzarusRemoteUpdater,
                Vendor.Syranex => SoftwareTitle.VendorFenermoFirmwareUpdater,
                Vendor.DrariLio => SoftwareTitle.VendorRayzUpdater,
                _ => SoftwareTitle.PerformanceFirmwareUpdater
            };
        }
    }
}
