using System;
using System.Collections.Generic;

namespace SolleLor
{
    /// <summary>
    /// The printer models the installer knows. A member's name is the printer's code name, which
    /// the printer SDK and the manifest use.
    /// </summary>
    public enum PrinterModel
    {
        Msi,
        Advantage4,
        Advantage512,
        Catalyst,
        DiscPublisher_SR600,
        Discovery3400,
        Discovery5200,
        Discovery6200,
        Discovery7600,
        Discovery8600,
        FusePro_33inch,
        FusePro_9Series,
        ImageXpress_710,
        ImageXpress_715,
        ImageXpress_720,
        ImageXpress_740,
        ImageXpress_750,
        Industrial_9Series,
        Japan_10th_Anniversary,
        LM502,
        LPM,
        LX3000,
        LX500,
        LX500_USB,
        LX600,
        LX820,
        LX830,
        LX900P,
        LX910,
        Panama,
        PressurePad,
        RTTLX610,
        Scanner,
        SignatureAutoloader,
        SignatureAutoloaderEVO,
        SignatureCassette,
        SignatureCassetteEVO,
        SignatureLite,
        SignatureLx2000,
        SignatureLx820,
        SignatureReBlue,
        SignatureSeries,
        SignatureSeries_SR600,
        SignatureSlide,
        SignatureSlideEVO,
        SmartWriteLegacy,
        Steel_33inch,
        Steel_9Series,
        SvasScanner,
        Trieste,
        V8,
        iColor200,
        iColor250,
        iGen600,
        iGen700,
        iGen800,
        iGen900
    }

    /// <summary>
    /// Reads a model from the ModelSelection setting, which names models by their short names.
    /// </summary>
    public static class PrinterModelRecord
    {
        private static readonly Dictionary<string, PrinterModel> ShortNames = new Dictionary<string, PrinterModel>(StringComparer.OrdinalIgnoreCase)
        {
            ["CassetteEvo"] = PrinterModel.SignatureCassetteEVO,
            ["Cassette"] = PrinterModel.SignatureCassette,
            ["SlideEvo"] = PrinterModel.SignatureSlideEVO,
            ["Slide"] = PrinterModel.SignatureSlide,
        };

        /// <summary>
        /// Returns the model for a short name or a member name, or null for an entry it cannot read.
        /// </summary>
        public static PrinterModel? TryParse(string value)
        {
            var name = value?.Trim() ?? string.Empty;
            if (ShortNames.TryGetValue(name, out var model))
            {
                return model;
            }

            return Enum.TryParse(name, true, out model) && Enum.IsDefined(typeof(PrinterModel), model) ? model : (PrinterModel?)null;
        }
    }
}
