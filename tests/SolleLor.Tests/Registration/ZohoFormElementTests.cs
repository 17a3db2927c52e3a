/*
 * Checks that a string form field bound to a registration record replaces a stale error with the
 * result of validating its new value.
 */
using SolleLor.Application.WPF.Views.RegistrationPages;
using Torlafen.Zoho;
using Xunit;

namespace SolleLor.Tests.Registration
{
    public class ZohoFormElementTests
    {
        // A required field is faulted only while empty; whitespace counts as filled in, and an optional field never faults.
        [Theory]
        [InlineData(true, null, ZohoErrorType.MissingRequired)]
        [InlineData(true, "", ZohoErrorType.MissingRequired)]
        [InlineData(true, " ", ZohoErrorType.None)]
        [InlineData(true, "Ann", ZohoErrorType.None)]
        [InlineData(false, null, ZohoErrorType.None)]
        public void A_required_field_left_empty_reports_missing_required(bool isRequired, string value, ZohoErrorType expected)
        {
            var record = new RegistrationRecordBuilder(TorlafenZohoApplications.ProductRegistrations.RegistrationDetailsForm, new ProductFamily[0]);
            // The field starts with a value and an InvalidEmail error already set, so each case
            // shows CheckErrors overwriting both the error and HasErrors rather than keeping them.
            var field = new StringZohoFormElement(record.Name.First, isRequired) { Value = "previous" };
            field.ErrorValue = ZohoErrorType.InvalidEmail;
            field.HasErrors = true;

            field.Value = value;
            // CheckErrors returns true only when the field is faulted, agreeing with HasErrors,
            // while IsValid is the opposite.
            var faulted = field.CheckErrors();

            var missing = expected == ZohoErrorType.MissingRequired;
            Assert.Equal(missing, faulted);
            Assert.Equal(missing, field.HasErrors);
            Assert.Equal(expected, field.ErrorValue);
            Assert.Equal(!missing, field.IsValid);
            // The value written to the field also reaches record.Name.First, the element it was
            // built from.
            Assert.Equal(value, record.Name.First.Value);
        }
    }
}
