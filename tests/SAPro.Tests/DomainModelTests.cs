/*
 * Tests the domain model that a main-window container builds from a TestRun's layout and data
 * files. It covers the skema groups, skemaer, ejendomme and foreign salaries, each field's value,
 * text and reporting flags, and the errors for a layout that cannot be used. It also covers value
 * conversion per OIO type, the locks that field relations set, and a comment saved and read back.
 * Each instance has its own TestRun, so a test that edits a file affects only itself.
 */
using System;
using System.IO;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using SimpleInjector;
using Xunit;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    /// <summary>
    /// The domain model built from Data/Saprolayout.xml (-layout) and Data/Resultat.xml (-data).
    /// </summary>
    public sealed class DomainModelTests : IDisposable
    {
        private readonly TestRun _run = new TestRun();

        public void Dispose() => _run.Dispose();

        private Container Compose() => TestContainer.MainWindow(new TestSaProApp(), _run.Args());

        /// <summary>
        /// Single also fails when the number appears in more than one skema, so every lookup also
        /// checks that the number is unique.
        /// </summary>
        private static Felt Felt(ISkatteyderData data, string feltNummer) =>
            data.AllSkemaer.SelectMany(x => x.Felter).Single(x => x.FeltNummer == feltNummer);

        [Fact]
        public void BuildsTheSkemaerAndFelterOfTheLayoutWithTheValuesOfTheData()
        {
            var data = Compose().GetInstance<ISaProData>().SkatteyderData;

            Assert.Equal(new[] { "Danske indkomster og fradrag", "Oplysninger om ejerboliger", "Udenlandske indkomster og fradrag" },
                data.SkemaGrupperWithSkemaer().Select(x => x.Key));
            Assert.Equal(new[] { "Personlig indkomst", "Kapitalindkomst" }, data.Selvangivelse.Skemas.Select(x => x.Name));
            Assert.Equal("Ejendom 1 (nr.: 4711)", Assert.Single(data.Ejendomme).Name);
            var loen = Assert.Single(data.UdenlandskLoen);
            // The IndberetAction is the data's U. R75Tests changes it to C and clears skat-loen-1
            // to submit this salary as a new entry.
            Assert.Equal(("Udenlandsk løn 1", "U", "skat-loen-1", "nova-loen-1"), (loen.Name, loen.IndberetAction, loen.SkatId, loen.NovaId));

            var felt204 = Felt(data, "204");
            // Rettet keeps the data's text form, with dots as thousands separators; ConvertDecimal
            // below turns "350.000" into 350000.
            Assert.Equal(("350.000", "12", "Lønindkomst", true), (felt204.Rettet, felt204.RubrikNummer, felt204.Tekst, felt204.Indberet));
            Assert.Equal(("Ja", true), (Felt(data, "421").Rettet, Felt(data, "421").Indberet));
            // NoSAProReporting 1: SKAT does not take the field electronically.
            Assert.Equal(("Nordbanken", false, false), (Felt(data, "422").Rettet, Felt(data, "422").InSaProWebservice, Felt(data, "422").Indberet));
            // In the layout, not in the data.
            var felt436 = Felt(data, "436");
            // A field that is in the layout but not in the data has no value (null, not "") and is
            // not reported.
            Assert.Equal((null, false, false), (felt436.Rettet, felt436.InDataXml, felt436.Indberet));

            Assert.Equal(("SE", true), (Felt(data, "UL401").Rettet, Felt(data, "UL401").Indberet));
            Assert.Equal((Const.StrInfo, true), (Felt(data, "ULLand").Note, Felt(data, "ULLand").IndberetLocked));
            // Løntype A: the airline code is not reported; home country not chosen (B): the Nordic work country is XX.
            Assert.False(Felt(data, "UL404E").Indberet);
            // UL403K's "Nej" is read as false by ConvertBool below.
            Assert.Equal(("Nej", "XX", true), (Felt(data, "UL403K").Rettet, Felt(data, "UL403L").Rettet, Felt(data, "UL403L").Indberet));
        }

        [Theory]
        [InlineData("<Id>210</Id>", "<Id>204</Id>", "Duplicate key error in layoutfile: 204")]
        [InlineData("<OIOType>Tal</OIOType>", "<OIOType>Heltal</OIOType>", "oiotype Heltal")]
        [InlineData("<Rubrik>14</Rubrik>", "", "felter without Rubrik found")]
        public void TemplateDataRefusesALayoutItCannotUse(string part, string replacement, string message)
        {
            // Replace changes every occurrence. The first case gives field 210 the Id 204, so 204
            // appears twice. The second sets an OIOType of Heltal. The third removes the Rubrik 14
            // element, leaving a field without a rubric.
            File.WriteAllText(_run.LayoutFile, File.ReadAllText(_run.LayoutFile).Replace(part, replacement));

            // The layout is checked when Template is read, so the lambda must read it for the
            // exception to be thrown inside Assert.Throws.
            var exception = Assert.Throws<InvalidOperationException>(() => Compose().GetInstance<ITemplateData>().Template);
            Assert.Contains(message, exception.Message);
        }

        [Fact]
        public void ConvertsAValuePerOioType()
        {
            var container = Compose();
            var data = container.GetInstance<ISaProData>().SkatteyderData;
            var converter = container.GetInstance<IOioTypeConverter>();

            Assert.Equal(350000m, converter.ConvertDecimal(Felt(data, "204")).AsDecimal());
            // 15-03-2023 read with the DateFormat dd-MM-yyyy of the data's Meta.
            Assert.Equal(new DateTime(2023, 3, 15), converter.ConvertDate(Felt(data, "219")).AsDateTime());
            Assert.Equal(true, converter.ConvertBool(Felt(data, "421")).AsBoolean());
            Assert.Equal(false, converter.ConvertBool(Felt(data, "UL403K")).AsBoolean());
            // Field 436 has no value, so the conversion gives no value rather than zero.
            Assert.False(converter.ConvertDecimal(Felt(data, "436")).HasValue);
        }

        [Fact]
        public void EjendomLocksTheFieldsThatDependOnAHelperFieldAndForcesItsValue()
        {
            var data = Compose().GetInstance<ISaProData>().SkatteyderData;

            // tempUdlejet False: the rental fields are not relevant.
            foreach (var felt in new[] { Felt(data, "737"), Felt(data, "739") })
            {
                // Each rental field is left out, locked and noted as not relevant, and carries the
                // flag saying a field relation did this.
                Assert.Equal((false, true, Const.StrIkkeRelevant), (felt.Indberet, felt.IndberetLocked, felt.Note));
                Assert.True(felt.State.HasFlag(FeltEnum.InvalidatedByFeltRelation));
            }
            var helper = Felt(data, "tempUdlejet");
            Assert.Equal((false, true), (helper.Indberet, helper.State.HasFlag(FeltEnum.IndberetIgnore)));
            var felt712 = Felt(data, "712");
            Assert.Equal((true, true), (felt712.Indberet, felt712.State.HasFlag(FeltEnum.ForcedIndberet)));
            Assert.True(Felt(data, "E1").Indberet);
        }

        [Fact]
        public void ACommentSavedAtShutdownComesBackOnTheNextBuild()
        {
            var first = Compose();
            Felt(first.GetInstance<ISaProData>().SkatteyderData, "712").Comment = "Vurdering fra 2022";
            // Save persists the comment; the second Compose builds a new model from the same
            // arguments and reads it back.
            first.GetInstance<IDomainModelPersister>().Save();

            var data = Compose().GetInstance<ISaProData>().SkatteyderData;

            Assert.Equal("Vurdering fra 2022", Felt(data, "712").Comment);
            // A field that never got a comment reads null, not "".
            Assert.Null(Felt(data, "204").Comment);
        }
    }
}
