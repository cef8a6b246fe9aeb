/*
 * Wraps another IRegistry so that exceptions thrown while reading or writing LastUsedCertificate
 * are logged as errors instead of reaching the caller.
 */
using System;
using Dk.Zentevia.Tax.Common.Registry;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Registry
{
	internal class RegistryErrorDecorator : IRegistry
	{
		private readonly IRegistry _decoratee;
		private readonly ILog _log;

		public RegistryErrorDecorator(IRegistry decoratee, ILog log)
		{
			_decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
			_log = log ?? throw new ArgumentNullException(nameof(log));
		}

		public string LastUsedCertificate
		{
			get
			{
				try
				{
					return _decoratee.LastUsedCertificate;
				}
				catch (Exception e)
				{
					_log.Error(e);
				}
				// Reached only when the read threw, so callers get an empty string instead of an
				// exception.
				return "";
			}
			set
			{
				try
				{
					_decoratee.LastUsedCertificate = value;
				}
				catch (Exception e)
				{
					_log.Error(e);
				}
			}
		}
	}
}
