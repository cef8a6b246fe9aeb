using System;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class R75TaskArgs : IR75TaskArgs
    {
        private readonly string _cvrSe;
        public R75TaskArgs(string cvrSe)
        {
            // Defaults to fetching from the service. Callers may set LoadFromFile afterwards.
            LoadFromFile = false;
            _cvrSe = cvrSe ?? throw new ArgumentNullException(nameof(cvrSe));
        }

        public bool LoadFromFile { get; set; }
        public string CvrSe => _cvrSe;
    }
}
