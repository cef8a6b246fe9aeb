/*
 * Turns a period structure from a report into a display string. ValueOrEmpty finds the single
 * Periode element below the stored structure and tries the possible period forms in a fixed order.
 * It hands the first form present to a small private class whose ToString formats it, and
 * otherwise falls back to an ISO date or an empty string. The nested classes read numbers through
 * Numbers.ConvertToInt and use 0 when no value results.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class Periode
    {
        private readonly XElement _periodeStruktur;

        public Periode(XElement periodeStruktur)
        {
            _periodeStruktur = periodeStruktur;
        }

        public string RapportOplysningPeriodeKvalifikatorKode
        {
            // Gives an empty string when the code element is absent, and throws
            // InvalidOperationException when the structure holds more than one.
            get { return _periodeStruktur.Descendants(Ns.PersonSkatNs + Ns.RapportOplysningPeriodeKvalifikatorKode).SingleOrDefault()?.Value ?? ""; }
        }

        public string ValueOrEmpty
        {
            get
            {
                // Matches on local name alone, so a Periode element in any namespace is accepted.
                // More than one such descendant throws InvalidOperationException.
                XElement periode = _periodeStruktur.Descendants().SingleOrDefault(x => x.Name.LocalName == "Periode");

                if (periode == null)
                    return "";

                int? year = Numbers.ConvertToInt(periode.Element(Ns.DatoTidMaalNs + Ns.AarIdentifikator)?.Value);
                // This is a lifted comparison: a null year compares false, so a missing, zero or
                // negative year falls through to the other forms. The first form found wins, so a
                // Periode holding both a year and an AarKvartal yields only the year.
                if (year > 0) return year.ToString();

                var aarKvartal = periode.Element(Ns.PersonSkatNsWs + Ns.AarKvartal);
                if (aarKvartal != null) return new AarKvartal(aarKvartal).ToString();

                var aarMaaned = periode.Element(Ns.PersonSkatNsWs + Ns.AarMaaned);
                if (aarMaaned != null) return new AarMaaned(aarMaaned).ToString();

                var datoPeriode = periode.Element(Ns.PersonSkatNsWs + Ns.DatoPeriode);
                if (datoPeriode != null) return new DatoPeriode(datoPeriode).ToString();

                var aarraekke = periode.Element(Ns.PersonSkatNsWs + Ns.Aarraekke);
                if (aarraekke != null) return new Aarraekke(aarraekke).ToString();

                var periodeDato = periode.Element(Ns.PersonSkatNs + Ns.RapportOplysningPeriodeDato);
                if (periodeDato != null)
                {
                    // The date is reformatted as ISO, for example 2021-03-31; an unreadable one gives "".
                    return Dates.DateTimeOrNull(periodeDato.Value)?.ToString("yyyy-MM-dd") ?? "";
                }

                return "";
            }
        }

        private class AarKvartal
        {
            private readonly XElement _element;

            public AarKvartal(XElement element)
            {
                _element = element ?? throw new ArgumentNullException(nameof(element));
            }

            private int AarIdentifikator => Numbers.ConvertToInt(_element.Element(Ns.DatoTidMaalNs + Ns.AarIdentifikator)?.Value) ?? 0;

            /// <summary>
            /// Unlike the year, the quarter code is matched by local name in any namespace, among
            /// direct children only. A quarter code read as 3 with no year element gives "3.
            /// kvartal 0".
            /// </summary>
            private int KvartalKode => Numbers.ConvertToInt(_element.Elements().SingleOrDefault(x => x.Name.LocalName == Ns.KvartalKode)?.Value) ?? 0;
            public override string ToString()
            {
                return $"{KvartalKode}. kvartal {AarIdentifikator}";
            }
        }

        private class AarMaaned
        {
            private readonly XElement _element;

            public AarMaaned(XElement element)
            {
                _element = element ?? throw new ArgumentNullException(nameof(element));
            }

            private int AarIdentifikator => Numbers.ConvertToInt(_element.Element(Ns.DatoTidMaalNs + Ns.AarIdentifikator)?.Value) ?? 0;

            /// <summary>
            /// The month code is looked up only in DatoTidMaalNs. In any other namespace it is not
            /// found and becomes 0.
            /// </summary>
            private int MaanedKode => Numbers.ConvertToInt(_element.Element(Ns.DatoTidMaalNs + Ns.MaanedKode)?.Value) ?? 0;
            public override string ToString()
            {
                // The month name comes from the Danish culture. GetAbbreviatedMonthName accepts
                // only 1 to 13, so a missing or other month code (a missing one becomes 0) is
                // shown as its number.
                var maaned = MaanedKode >= 1 && MaanedKode <= 13 ? Numbers.DanishCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(MaanedKode) : MaanedKode.ToString();
                return $"{maaned} {AarIdentifikator}";
            }
        }

        private class Aarraekke
        {
            private readonly XElement _element;

            public Aarraekke(XElement element)
            {
                // There is no null check here. ValueOrEmpty constructs this class only after
                // finding the element.
                _element = element;
            }

            private int StartAarIdentifikator => Numbers.ConvertToInt(_element.Element(Ns.PersonSkatNs + Ns.RapportOplysningPeriodeStartAarIdentifikator)?.Value) ?? 0;

            private int SlutAarIdentifikator => Numbers.ConvertToInt(_element.Element(Ns.PersonSkatNs + Ns.RapportOplysningPeriodeSlutAarIdentifikator)?.Value) ?? 0;

            public override string ToString()
            {
                // A missing year prints as 0, so an empty Aarraekke gives "0 - 0".
                return $"{StartAarIdentifikator} - {SlutAarIdentifikator}";
            }
        }

        private class DatoPeriode
        {
            private TimeSpan? _duration;
            private DateTime? _endDate;
            private DateTime? _startDate;

            public DatoPeriode(XElement oplysningsElement)
            {
                if (oplysningsElement == null)
                    throw new ArgumentNullException(nameof(oplysningsElement));

                XElement dateInterval = oplysningsElement.Element(Ns.DateIntervalNs + Ns.DateInterval);

                // Without a DateInterval all three fields stay null, and ToString returns an empty
                // string.
                if (dateInterval == null)
                    return;

                _startDate = Dates.DateTimeOrNull(dateInterval.Element(Ns.StartDateNs + Ns.StartDate)?.Value);
                _endDate = Dates.DateTimeOrNull(dateInterval.Element(Ns.EndDateNs + Ns.EndDate)?.Value);
                _duration = Dates.TimeSpanOrNull(dateInterval.Element(Ns.DateIntervalNs + Ns.DurationMeasure)?.Value);
            }

            public override string ToString()
            {
                // When both start and end are present they are shown and the duration is ignored.
                // With only a start, the duration follows on a second line, and a missing duration
                // leaves "og  frem" with an empty gap. With no start but a duration, the end date
                // follows "indtil" and may be empty. The duration prints whole days, then hours,
                // minutes and seconds, so one day and two hours gives "1 02:00:00".
                if (_startDate != null)
                {
                    if (_endDate != null)
                        return _startDate?.ToString("yyyy-MM-dd") + Environment.NewLine + _endDate?.ToString("yyyy-MM-dd");

                    return
                        $"{_startDate?.ToString("yyyy-MM-dd")}{Environment.NewLine}og {_duration?.ToString(@"d\ hh\:mm\:ss")} frem";
                }

                if (_duration != null)
                {
                    return $"{_duration?.ToString(@"d\ hh\:mm\:ss")}{Environment.NewLine}indtil {_endDate?.ToString("yyyy-MM-dd")}";
                }

                return _endDate?.ToString("yyyy-MM-dd") ?? "";
            }
        }
    }
}
