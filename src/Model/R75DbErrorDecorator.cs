/*
 * Wraps an IR75Db so that any exception thrown during a lookup is logged and turned into a
 * RaisedException result carrying its message instead of reaching the caller. Derived instances
 * are wrapped again so this handling carries over.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Xml.Linq;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Model {
    internal class R75DbErrorDecorator : IR75Db {
        private static readonly ILog Log = LogManager.GetLogger("R75DbErrorDecorator");
        private readonly IR75Db _decoratee;

        public R75DbErrorDecorator(IR75Db decoratee) {
            _decoratee = decoratee;
        }

        public IEnumerable<XElement> RapportOplysninger {
            get { return _decoratee.RapportOplysninger; }
        }

        /// <summary>
        /// Only lookups are guarded; the log line adds the inner exception's message, which is
        /// blank when there is none.
        /// </summary>
        public Tuple<R75Db.SearchResultEnum, String> ValueOrEmpty(IR75Query query) {
            try {
                return _decoratee.ValueOrEmpty(query);
            }
            catch (Exception e) {
                Log.Error(e.Message + Environment.NewLine + e.InnerException?.Message);
                return new Tuple<R75Db.SearchResultEnum, string>(R75Db.SearchResultEnum.RaisedException, e.Message);
            }
        }

        /// <summary>
        /// Exceptions from the wrapped WithData still propagate; only the returned instance is
        /// wrapped.
        /// </summary>
        public IR75Db WithData(XElement data) {
            return new R75DbErrorDecorator(_decoratee.WithData(data));
        }

        public IR75Db FilteredByEntityId(string uid) {
           return new R75DbErrorDecorator( _decoratee.FilteredByEntityId(uid));
        }
    }
}
