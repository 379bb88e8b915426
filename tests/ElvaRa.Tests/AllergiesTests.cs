/*
 * Checks that only active allergies are kept. The first test uses the view model's commands, and
 * the second uses the page's add form, update form and per-row remove button. The first test
 * checks storage by building a second view model, which reads what the first one saved.
 */
using System.Linq;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class AllergiesTests : PhoneTest
    {
        [Fact]
        public void AddingEditingAndDeactivatingAllergiesKeepsTheActiveOnesStored()
        {
            var viewModel = Phone.Run(() => new MyAllergiesViewModel());
            Phone.Run(() =>
            {
                // All four commands run in one Phone.Run. Peanuts is read back as the first row so
                // that its stored Id can be reused.
                viewModel.AddMed.Execute(new Allergy { Name = "Peanuts", Reaction = "Hives", Treatment = "Antihistamine" });
                viewModel.AddMed.Execute(new Allergy { Name = "Penicillin", Reaction = "Rash", Treatment = "Stop use" });
                var peanuts = viewModel.Allergies[0];
                // The update is a new Allergy carrying the existing Id, so the Id picks which
                // stored row gets the new reaction and treatment.
                viewModel.UpdateMed.Execute(new Allergy { Id = peanuts.Id, Name = "Peanuts", Reaction = "Swelling", Treatment = "EpiPen" });
                viewModel.InActivateMed.Execute(viewModel.Allergies[1]);
            });

            var reopened = Phone.Run(() => new MyAllergiesViewModel()).Allergies;
            // The deactivated allergy is gone and only the edited one is left, with its updated
            // fields.
            var kept = Assert.Single(reopened);
            Assert.Equal(("Peanuts", "Swelling", "EpiPen"), (kept.Name, kept.Reaction, kept.Treatment));
        }

        [Fact]
        public void MyAllergiesPageAddsEditsAndRemovesThroughItsForms()
        {
            var page = Open<MyAllergiesPage>(MenuItemType.Allergies);
            // The add overlay is already showing when the page opens.
            Assert.True(page.FindByName<StackLayout>("Overlay").IsVisible);

            // The add form's entries keep prescription names but take the allergy's fields.
            Type(page.FindByName<Entry>("PrescriptionDescription"), "Latex");
            Type(page.FindByName<Entry>("PrescriptionStrength"), "Itching");
            Tap(page.FindByName<Button>("SaveBtn"));
            Assert.Contains("Latex added", Phone.Toasts);
            var list = page.FindByName<ListView>("MedCollection");
            var latex = Phone.Run(() => ((MyAllergiesViewModel)page.BindingContext).Allergies.Single());

            // Selecting a row opens the update overlay on that allergy.
            Select(list, latex);
            Assert.True(page.FindByName<StackLayout>("UpdateOverlay").IsVisible);
            Type(page.FindByName<Entry>("UpdatePrescriptionInstructions"), "Cream");
            Tap(page.FindByName<Button>("UpdateBtn"));
            Assert.Equal("Cream", Phone.Run(() => ((MyAllergiesViewModel)page.BindingContext).Allergies.Single().Treatment));

            // The row is looked up from the item as it stands after the update. Its image button
            // removes the allergy, leaving the list empty.
            Tap(Find<ImageButton>(Row(list, Phone.Run(() => ((MyAllergiesViewModel)page.BindingContext).Allergies.Single()))));
            Assert.Empty(Phone.Run(() => ((MyAllergiesViewModel)page.BindingContext).Allergies));
            NoCrash();
        }
    }
}
