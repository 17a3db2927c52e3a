/*
 * Turns device and software enum values into display text for the installer views. Titles and
 * printer models map to fixed names, several values sharing one, and any value not listed falls
 * back to its enum name. Descriptions come from the Strings resources, with App.CompanyName
 * formatted into the updater and PrintHub texts; titles not listed get an empty string.
 */
using SolleLor.Application.WPF;
using SolleLor.Devices;
using SolleLor.Application.WPF.Properties;

namespace SolleLor.Application.ViewModel
{
    public static class StringResourceIdentifier
    {
        public static string GetLocalizedSoftwareTitle(SoftwareTitle title)
        {
            // Example: PTCreate_Advanced and PTCreate_Professional both show as "PTCreate", and
            // ICPrintHub, not listed here, shows as "ICPrintHub".
            return title switch
            {
                SoftwareTitle.Fennovex_PrintHub => "IColor PrintHub",
                SoftwareTitle.Syranex_PrintHub => "Syranex PrintHub",
                SoftwareTitle.HT_PrintManage => "HT PrintManage",
                SoftwareTitle.ICCustomCut => "IColor CustomCUT",
                SoftwareTitle.PTCreate_Advanced
                    or SoftwareTitle.PTCreate_Professional
                    => "PTCreate",
                SoftwareTitle.ICUpdater
                    or SoftwareTitle.Fennovex_Updater
                    or SoftwareTitle.Syranex_Updater
                    or SoftwareTitle.HT_Updater
                    => "Updater",

                _ => title.ToString()
            };
        }
        public static string GetPrinterName(PrinterModel model)
        {
            // SignatureSlide and SignatureReBlue share one name; models not listed, such as
            // Advantage4, show their enum name.
            return model switch
            {
                PrinterModel.SignatureAutoloader => "Signature Autoloader",
                PrinterModel.SignatureAutoloaderEVO => "Signature Autoloader EVO",
                PrinterModel.SignatureCassette => "Signature Cassette Printer",
                PrinterModel.SignatureCassetteEVO => "Signature Cassette EVO",
                PrinterModel.SignatureSlide or PrinterModel.SignatureReBlue => "Signature Slide Printer",
                PrinterModel.SignatureSlideEVO => "Signature Slide EVO",
                PrinterModel.V8 => "CLP-V8",
                PrinterModel.SmartWriteLegacy => "SmartWrite Cassette",
                PrinterModel.Scanner => "Datalogic Scanner",
                _ => model.ToString()
            };
        }
        public static string GetSoftwareDescription(SoftwareTitle title)
        {
            // The three PrintHub titles share one description, and HT_PrintManage reuses the same
            // format with a different product name.
            return title switch
            {
                SoftwareTitle.ICPrintHub or SoftwareTitle.Fennovex_PrintHub or SoftwareTitle.Syranex_PrintHub => PrintHubString("PrintHub"),
                SoftwareTitle.HT_PrintManage => PrintHubString("PrintManage"),

                SoftwareTitle.ICUpdater
                    or SoftwareTitle.Fennovex_Updater or SoftwareTitle.Syranex_Updater or SoftwareTitle.HT_Updater
                    => UpdaterString(),

                SoftwareTitle.Snap => Strings.SnapDesciption,
                SoftwareTitle.PTCreate_Advanced or SoftwareTitle.PTCreate_Professional => Strings.PTCreateDescription,
                SoftwareTitle.PTLab => Strings.PTLabDescription,
                SoftwareTitle.PreMadeTemplates => Strings.PTTemplateDescription,
                SoftwareTitle.ICCustomCut => Strings.CustomCutDescription_Text,
                _ => ""
            };

            string UpdaterString()
            {
                // App.CompanyName fills format argument 0 of the updater description.
                return string.Format(Strings.UpdaterDescription, App.CompanyName);
            }

            string PrintHubString(string printHubName)
            {
                // The company name fills argument 0 and the product name argument 1 of the shared
                // PrintHub description.
                return string.Format(Strings.PrintHubDescription, App.CompanyName, printHubName);
            }
        }
    }
}
