/*
 * Covers storage locations and their store dialog fields. The UI test adds a file cabinet, walks
 * the form through its validation marks, and reads back what was stored with the connection. The
 * field tests fetch dialogs from the local server and call the field methods directly. The last
 * test checks which targets the select page offers.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GenericConnector.Droid.Library;
using GenericConnector.StoreDialogInfo.Model;
using GenericConnector.TargetList.Model;
using Xunit;

namespace GenericConnector.Tests
{
    public class TargetTests : PhoneTest
    {
        /// <summary>
        /// Each FieldErrorContainer occurrence on the screen is one field marked invalid, so the
        /// count is the number of marked fields.
        /// </summary>
        private static int Marked(string screen) => Regex.Matches(screen, "FieldErrorContainer").Count;

        [Fact]
        public async Task FileCabinetIsAddedWithPresetValuesAndStoredWithItsConnection()
        {
            var anna = Anna();
            anna.AreTargetsAvailable = true;
            await StoreAsync(anna);
            Start();
            Tap("Add storage location");
            Tap("Contracts");
            // Saving the empty form alerts on a missing mandatory field and marks two fields.
            var screen = Tap("Save");
            Assert.Contains("Partner is mandatory.", screen);
            Assert.Equal(2, Marked(screen));

            // ok dismisses the alert, and the empty entry is found by its screen text rather than
            // a fixed number. Typing into it leaves one mark, and picking a date clears the last
            // one.
            screen = Run("ok", "type " + Number(screen, "entry: \"\"") + " Initech");
            Assert.Equal(1, Marked(screen));
            screen = Run("pick " + Number(screen, "Pick a date") + " 2024-03-05");
            Assert.Equal(0, Marked(screen));
            // Both keywords go through the same entry. Tapping the first Delete line removes
            // alpha, so only beta is stored.
            int keywords = Number(screen, "Add a keyword");
            Run("type " + keywords + " alpha", "type " + keywords + " beta");
            screen = Tap("Delete");
            Assert.DoesNotContain("alpha", screen);
            screen = Tap("Save");
            Assert.Contains("Contracts | Store contract", screen);

            var target = (await DatabaseManager.Instance.GetConnectionsAsync()).Single().Targets.Single();
            // The stored target carries both the cabinet id and the id of the chosen dialog, so
            // the dialog is saved inside the target.
            Assert.Equal(("fc-contracts", "dlg-contract"), (target.Id, target.StoreDialog.Id));
            var fields = target.StoreDialog.Fields;
            Assert.Equal("Initech", ((StoreDialogTextField)fields[0]).Text);
            Assert.Equal(new DateTime(2024, 3, 5), ((StoreDialogDateField)fields[1]).Date);
            Assert.Equal(new[] { "beta" }, fields[3].GetSelectListValues());
        }

        /// <summary>
        /// Each row sets one field by its label and expects the validation message, or null when
        /// the value passes. Rows sit on both sides of a limit: 40 company characters pass while 41
        /// fail, and 13 amount characters fail. ignoreMandatory lets an empty mandatory field pass.
        /// </summary>
        [Theory]
        [InlineData("Company", "", false, "Company is mandatory.")]
        [InlineData("Company", "", true, null)]
        [InlineData("Company", "0123456789012345678901234567890123456789", false, null)]
        [InlineData("Company", "0123456789012345678901234567890123456789X", false, "Company may hold at most 40 characters.")]
        [InlineData("Amount", "12,5", false, null)]
        [InlineData("Amount", "12a", false, "Amount has a wrong format.")]
        [InlineData("Amount", "1234567890123", false, "Amount may hold at most 12 characters.")]
        [InlineData("Invoice date", "31/01/2025", false, null)]
        [InlineData("Invoice date", "2025-01-31", false, "Invoice date has a wrong format.")]
        [InlineData("Contract start", "", false, "Contract start is mandatory.")]
        [InlineData("Keywords", "tax", false, null)]
        [InlineData("Keywords", "0123456789012345678901234567890", false, "Keywords may hold at most 30 characters.")]
        public async Task FieldRules(string label, string value, bool ignoreMandatory, string error)
        {
            var dialogs = await new WebManager().GetStoreDialogsAsync(Anna());
            var field = dialogs.SelectMany(d => d.Fields).First(f => f.Placeholder == label);
            var thrown = Record.Exception(() =>
            {
                // Date fields take text through DateValue, so the day-first text is parsed there
                // and not by SetValue.
                if (field is StoreDialogDateField date)
                    date.DateValue = value;
                else
                    field.SetValue(value);
                field.CheckValidity(ignoreMandatory);
            });
            // Any exception other than InvalidFieldException fails the test with its text. No
            // exception gives a null message, which matches the rows without an error.
            Assert.True(thrown == null || thrown is InvalidFieldException, thrown?.ToString());
            Assert.Equal(error, thrown?.Message);
        }

        [Fact]
        public async Task KeywordsAreTheFieldsValues()
        {
            var dialogs = await new WebManager().GetStoreDialogsAsync(Anna());
            var field = (StoreDialogKeywordEntryField)dialogs[0].Fields.Single(f => f.Placeholder == "Keywords");
            // The keyword " b " ends up stored trimmed. Although a is added twice, no a remains
            // after one RemoveKeyword call, and Text stays null.
            foreach (var keyword in new[] { "a", " b ", "a", "c" })
                field.SetValue(keyword);
            field.RemoveKeyword("a");
            Assert.Equal(new[] { "b", "c" }, field.GetSelectListValues());
            Assert.Null(field.Text);
        }

        [Fact]
        public async Task TargetSelectHidesAUsedTrayButKeepsFileCabinetsAndTheChangedOne()
        {
            var anna = Anna();
            anna.AreTargetsAvailable = true;
            // The tray is already a target of the connection, so the select list leaves it out
            // while still listing the file cabinets and the other tray.
            anna.Targets.Add(new Target { Id = "tray-anna", Name = "Anna's tray" });
            await StoreAsync(anna);
            Start();

            var screen = Tap("Add storage location");
            Assert.DoesNotContain("Anna's tray", screen);
            Assert.Contains("Scan tray", screen);
            Assert.Contains("Invoices", screen);
            Assert.Contains("Contracts", screen);

            // back returns to the target list, and tapping the stored tray there marks it as
            // selected.
            Run("back");
            screen = Tap("Anna's tray");
            Assert.Contains("Anna's tray | selected", screen);
        }
    }
}
