/*
 * Describes a PDF payload: its bytes, a transaction time and a person identifier string.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Client
{
	internal interface IPdfData
	{
		DateTime TransaktionTid { get; set; }

		string AngiverPersonCivilRegistrationIdentifierCpr { get; set; }

		byte[] Data { get; set; }
	}
}
