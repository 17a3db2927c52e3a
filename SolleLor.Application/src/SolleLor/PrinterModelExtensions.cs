using Torlafen.Print;
using Torlafen.Print.Registration;

namespace SolleLor
{
    public static class PrinterModelExtensions
    {
        /// <summary>
        /// The printer SDK's registration for the model, found by the model's code name (its member name).
        /// </summary>
        public static IRegistration<ITorlafenPrinter> GetRegistration(this PrinterModel model) =>
            PrinterRegistration.FromCodeName(model.ToString());
    }
}
