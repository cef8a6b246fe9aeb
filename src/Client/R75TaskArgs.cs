/*
 * Holds a cvrSe value, which must not be null, and a LoadFromFile flag that starts false and can
 * be changed later.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75TaskArgs : IR75TaskArgs
    {
        private readonly string _cvrSe;

        public R75TaskArgs(string cvrSe)
        {
            LoadFromFile = false;
            _cvrSe = cvrSe ?? throw new ArgumentNullException(nameof(cvrSe));
        }

        public bool LoadFromFile { get; set; }

        public string CvrSe => _cvrSe;
    }
}
