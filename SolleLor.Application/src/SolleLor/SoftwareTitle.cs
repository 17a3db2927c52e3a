/*
 * Names the software titles the installer knows. The manifest's StringEnumConverter reads a title
 * written as a member name, and a name that matches no member fails the read, which FromStream
 * reports as InvalidDataException.
 */
namespace SolleLor
{
    /// <summary>
    /// The software packages the installer knows; a member's name is the title in the manifest.
    /// </summary>
    public enum SoftwareTitle
    {
        /// <summary>
        /// Value 0, so a software entry whose JSON omits Title reads as None, and SoftwareCatalog
        /// then matches it only for a request for None.
        /// </summary>
        None,
        ColorAlign,
        ColorAlignCL,
        ColorAlignPT,
        DotNet,
        EasyPrint,
        Fennovex_PrintHub,
        Fennovex_Updater,
        GSInstaller,
        GSInstaller11,
        GSInstaller9000Or8000,
        GenuineConsumables,
        HT_PrintManage,
        HT_Updater,
        ICCustomCut,
        ICPrintHub,
        ICUpdater,
        PS4Tool,
        PTCreate_Advanced,
        PTCreate_Professional,
        PTLab,
        PerformanceFirmwareUpdater,
        PowerTouchCreate9200,
        PreMadeTemplates,
        PrintNodeRx,
        PrintNodeRxMonitor,
        PrintQualityTool,
        PrinterUtility,
        RegistrationSoftware,
        ScaleTool,
        Snap,
        SnmpPtCreate,
        SnmpPtCreatePro,
        Syranex_PrintHub,
        Syranex_Updater,
        TorlafenCareConfig,
        TorlafenCareMonitor,
        TransactionTerminal,
        TroubleshootingTool,
        VendorFenermoFirmwareUpdater,
        VendorHTMediaLOC,
        VendorIzarusRemoteUpdater,
        VendorRayzUpdater,
        VendorSyranexDocLOC,
        VendorUnisoftwareWinPCS
    }
}
