/*
 * Gives each module context its own structured affectations cache and releases that cache through
 * the standard dispose pattern.
 */
namespace BatMobile.Modules
{
	using System;
	using BatMobile.Site.Affectations;

	public class ModuleContext : IDisposable
	{
		public StructuredAffectationsCache AffectationsCache { get; protected set; }

		protected bool _disposed = false;

		public ModuleContext()
		{
			AffectationsCache = new StructuredAffectationsCache();
		}

		protected virtual void Dispose(bool disposing)
		{
			// Makes repeated Dispose calls do nothing.
			if (_disposed)
				return;

			// The cache is disposed only on an explicit Dispose.
			if (disposing)
			{
				AffectationsCache.Dispose();
			}

			_disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class SubcontractorModuleContext : ModuleContext
	{
		public SubcontractorModuleContext() : base() { }
	}
}
