/*
 * Sets Indberet, Laast and Note on a company's felter, which are keyed by felt number, based on
 * the Rettet values of certain felter, above all 603. ResolveDependentFeltProperties runs its
 * steps in a fixed order. It first sets Indberet on 602 and 603, then hands 603, "Nej" and 604 to
 * the shared invalidation rule, then resets 608 when 607 is "Nej". It then runs
 * FeltRules.SetIkkeRelevant, branches on whether 603 is "Ja", and ends with
 * FeltRules.ApplyIndberetAfterLaastResolved. The static helpers change the felter in place, and
 * the iterator helpers only act while their result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal class VirksomhedFeltDependencyResolver : IFeltDependencyResolver
    {
        public void ResolveDependentFeltProperties(IDictionary<string, Felt> felts)
        {
            void Indberet(Felt felt) => felt.Indberet = true;

            // Runs the action only when the felt number is present; a missing felt is skipped
            // without error.
            void FeltAction(string feltNummer, IDictionary<string, Felt> felts, Action<Felt> action)
            {
                if (felts.TryGetValue(feltNummer, out var felt))
                    action(felt);
            } 

            FeltAction("602", felts, Indberet);
            FeltAction("603", felts, Indberet);

            // The lookup handed to FeltRules returns null for a missing felt number instead of
            // throwing.
            FeltRules.DoInvalidateDataForDependentFelter("603", "Nej", new[] {"604"}, id => felts.TryGetValue(id, out var felt) ? felt : null);

            Felt TryGetFelt(string feltNummer) => felts.TryGetValue(feltNummer, out var felt) ? felt : null;

            // nulstil felt 608 hvis det skal være ikke relevant og var udfyldt
            var felt607 = TryGetFelt("607");
            // A missing 607 skips this block because felt607?.Rettet is null. A missing 608,
            // however, throws when 607 is "Nej".
            if (felt607?.Rettet == "Nej")
            {
                var felt608 = TryGetFelt("608");
                if (felt608 == null)
                {
                    throw new InvalidOperationException("Felt with FeltNummer 608 was not found");
                }

                felt608.Rettet = "";
                felt608.Indberet = false;
                felt608.Note = "Ikke relevant";
            }
            
            // Runs after 608 has been reset, so the shared rule sees the reset values.
            FeltRules.SetIkkeRelevant(felts.Values);

            var felt603 = TryGetFelt("603");
            // Any other value, including empty, null or a missing 603, takes the else branch.
            if (felt603?.Rettet == "Ja")
            {
                WhenFelt603IsTrue(felts);
            }
            else
            {
                WhenFelt603IsFalseOrNull(felts);
            }

            // Runs last, after either branch has settled Laast on the felter.
            FeltRules.ApplyIndberetAfterLaastResolved(felts.Values);
        }

        /// <summary>
        /// As an iterator, it changes nothing until the result is enumerated, and only as far as
        /// enumeration goes. Yield order is 602, 603, 604, 638, then, below 300K, 608, 612, 609
        /// (only when 607 is "Ja") and 607. Otherwise only 609 is yielded, with Indberet set to
        /// false.
        /// </summary>
        internal static IEnumerable<Felt> ProcessSpecialFelterWhenFelt603IsTrue(
            IDictionary<string, Felt> felter,
            bool isNettoOmsaetningBelow300K
        )
        {
            foreach (var feltNummer in new[] {"602", "603", "604", "638"})
            {
                if (!felter.TryGetValue(feltNummer, out var felt))
                    continue;

                felt.Laast = false;
                felt.Indberet = true;
                felt.Note = "";
                yield return felt;
            }

            var felt609Found = felter.TryGetValue("609", out var felt609);

            if (isNettoOmsaetningBelow300K)
            {
                foreach (var feltNummer in new[] { "608", "612" })
                {
                    if (!felter.TryGetValue(feltNummer, out var felt))
                        continue;

                    felt.Indberet = true;

                    yield return felt;
                }

                var foundFelt607 = felter.TryGetValue("607", out var felt607);
                if (foundFelt607)
                {
                    felt607.Indberet = true;

                    // felt 609 er kun relevant hvis 607 er udfyldt
                    if (felt607.Rettet == "Ja" && felt609Found)
                    {
                        felt609.Indberet = true;
                        yield return felt609;
                    }

                    yield return felt607;
                }
            }
            else if (felt609Found)
            {
                felt609.Indberet = false;
                yield return felt609;
            }
        }

        /// <summary>
        /// Visits every felt once. 602, 603, 604 and 638 are unlocked, get Indberet true and get an
        /// empty Note. When 604 is "3", 607, 608 and 612 get Indberet true. Any other unlocked felt
        /// gets Indberet false, a Note of "Ikke relevant" if it has none, and Laast set to true.
        /// </summary>
        internal static void WhenFelt603IsTrue(IDictionary<string, Felt> felter)
        {
            felter.TryGetValue("604", out var felt604);
            bool felt604Is3 = felt604?.Rettet == "3";

            // The flag is only ever set while 604 is "3", and 609 reads it at the moment it is
            // visited. Example: with 604 "3", 607 "Ja" visited before 609 gives 609 Indberet true.
            // With 604 "2", or with 609 visited first, 609 gets Indberet false.
            bool felt607RettetWasJa = false;
            using (var felterEnumerator = felter.Values.GetEnumerator())
            {
                while (felterEnumerator.MoveNext())
                {
                    var felt = felterEnumerator.Current;

                    if (!new[] {"602", "603", "604", "638"}.Contains(felt.FeltNummer))
                    {
                        if (felt604Is3 && new[] {"607", "608", "612"}.Contains(felt.FeltNummer))
                        {
                            if (felt.FeltNummer == "607" && felt.Rettet == "Ja")
                            {
                                felt607RettetWasJa = true;
                            }

                            felt.Indberet = true;

                            continue;
                        }

                        if (felt.FeltNummer == "609")
                        {
                            felt.Indberet = felt607RettetWasJa;
                            continue;
                        }

                        // Locked felter outside the special sets keep their current Indberet and
                        // Note.
                        if (felt.Laast)
                        {
                            continue;
                        }

                        felt.Indberet = false;

                        // An existing note is kept; only a null or empty note is replaced.
                        if (string.IsNullOrEmpty(felt.Note))
                        {
                            felt.Note = "Ikke relevant";
                        }

                        felt.Laast = true;
                        continue;
                    }

                    felt.Laast = false;
                    felt.Indberet = true;
                    felt.Note = "";
                }
            }
        }

        /// <summary>
        /// Except enumerates ProcessFelt676And677 first, which applies its change to 677 and
        /// removes 676 and 677 from the loop. Every remaining felt with a non-blank Rettet is then
        /// unlocked, gets Indberet true and gets an empty Note. Felter with a blank Rettet are left
        /// as they are.
        /// </summary>
        internal static void WhenFelt603IsFalseOrNull(IDictionary<string, Felt> felter)
        {
            foreach (var felt in felter.Values.Except(ProcessFelt676And677(felter)).Where(felt => !string.IsNullOrWhiteSpace(felt.Rettet)))
            {
                felt.Laast = false;
                felt.Indberet = true;
                felt.Note = "";
            }
        }

        /// <summary>
        /// Yields nothing and changes nothing unless 676 and 677 both exist and 676's Rettet parses
        /// through Numbers.TryParseDouble. Example: 676 at 1500 unlocks 677, sets its Indberet true
        /// and clears its Note. A value of 0 or below only sets Laast on 677.
        /// </summary>
        internal static IEnumerable<Felt> ProcessFelt676And677(IDictionary<string, Felt> felts)
        {
            if (!felts.TryGetValue("676", out var felt676))
                yield break;

            if (!felts.TryGetValue("677", out var felt677))
                yield break;

            if (!Numbers.TryParseDouble(felt676.Rettet, out var felt676RettetAsDouble))
                yield break;

            if (felt676RettetAsDouble > 0)
            {
                felt677.Laast = false;
                felt677.Indberet = true;
                felt677.Note = "";
            }
            else
            {
                felt677.Laast = true;
            }

            yield return felt676;
            yield return felt677;
        }
    }
}
