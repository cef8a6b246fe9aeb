/*
 * Lets the user pick a client certificate from an X509 store through the Windows selection dialog,
 * after dropping any certificate whose issuer contains one of the semicolon-separated strings in
 * settings. The chosen certificate is held in a SingleObject, and its thumbprint is saved as the
 * last used certificate; if the dialog returns nothing, the application is shut down. SetStore
 * must run before any choice, because every path reads _store.Certificates.
 * ChooseCertificate(thumbPrint) first tries a remembered thumbprint and falls back to the dialog
 * when it is not among the filtered certificates.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro
{
  internal class CertificateAdapter : ICertificateAdapter
  {
    private readonly ISettingsAdapter _settingsAdapter;
    private readonly ISaProApp _saProApp;
    private X509Store _store;
    private readonly SingleObject<X509Certificate2> _singleCertificate;

    public CertificateAdapter(ISettingsAdapter settingsAdapter, ISaProApp saProApp)
    {
      _settingsAdapter = settingsAdapter;
      _saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
      _store = null;
      _singleCertificate = new SingleObject<X509Certificate2>();
    }

    public X509Certificate2 ChosenCertificate => _singleCertificate.Instance;

    private X509Certificate2Collection FilterCertificate2Collection(X509Certificate2Collection candidateCerts)
    {
      var filtered = new X509Certificate2Collection();
      var filters = IssuerFilters;
      foreach (X509Certificate2 cert in candidateCerts)
      {
        // A certificate is kept only when none of the filter strings occurs in its Issuer, so an
        // empty filter list keeps every certificate.
        if (!filters.Any(x => cert.Issuer.Contains(x)))
          filtered.Add(cert);
      }
      return filtered;
    }

    private string[] IssuerFilters
    {
      get
      {
        // Empty and blank entries are dropped after trimming, so " A; ;B;" yields the two filters
        // "A" and "B".
        return _settingsAdapter.FilterCertificatesByNotContainingInIssuer
          .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
          .Select(x => x.Trim())
          .Where(x => !string.IsNullOrWhiteSpace(x))
          .ToArray();
      }
    }

    private Tuple<bool, X509Certificate2> ChooseCertificateOrNull()
    {
      return ChooseCertificate(FilterCertificate2Collection(_store.Certificates));
    }

    internal CertificateAdapter SetStore(X509Store store)
    {
      _store = store ?? throw new ArgumentNullException(nameof(store));
      _store.Open(OpenFlags.ReadOnly);
      return this;
    }

    internal void ChooseCertificate(Tuple<bool, X509Certificate2> certificateChoice)
    {
      _singleCertificate.Clear();
      // Item1 is false when the dialog produced no certificate; the held instance stays cleared
      // and the settings are left untouched.
      if (!certificateChoice.Item1)
      {
        _saProApp.Shutdown();
        return;
      }
      var certificate = certificateChoice.Item2;
      _singleCertificate.SetInstance(certificate);
      _settingsAdapter.LastUsedCertificate = certificate.Thumbprint;
      _settingsAdapter.Save();
    }

    public void ChooseCertificateOrShutDown()
    {
      ChooseCertificate(ChooseCertificateOrNull());
    }

    public void ChooseCertificate(string thumbPrint)
    {
      if (string.IsNullOrWhiteSpace(thumbPrint)) throw new ArgumentException(nameof(thumbPrint));
      _singleCertificate.Clear();
      foreach (var cert in FilterCertificate2Collection(_store.Certificates))
      {
        if (cert.Thumbprint == thumbPrint)
        {
          ChooseCertificate(new Tuple<bool, X509Certificate2>(true, cert));
          return;
        }
      }
      // The unmatched thumbprint is cleared and saved before the dialog opens, so a stale value is
      // not retried on the next start even if the user cancels.
      _settingsAdapter.LastUsedCertificate = "";
      _settingsAdapter.Save();
      ChooseCertificateOrShutDown();
    }

    public void Clear()
    {
      _singleCertificate.Clear();
    }

    private static Tuple<bool, X509Certificate2> ChooseCertificate(X509Certificate2Collection storecollection)
    {
      storecollection = X509Certificate2UI.SelectFromCollection(storecollection,
        "Certifikat",
        "Vælg et certifikat",
        X509SelectionFlag.SingleSelection);
      // With SingleSelection the dialog returns at most one certificate; anything other than
      // exactly one is treated as no choice.
      var certificate = storecollection.Count == 1 ? storecollection[0] : null;
      if (certificate == null)
      {
        return new Tuple<bool, X509Certificate2>(false, null);
      }
      return new Tuple<bool, X509Certificate2>(true, certificate);
    }
    /// <summary>
    /// The store opened in SetStore is only closed here, and any failure while closing is
    /// swallowed.
    /// </summary>
    ~CertificateAdapter()
    {
      try {
        _store?.Close();
      }
      catch (Exception) {
        // ignored
      }

    }
  }
}
