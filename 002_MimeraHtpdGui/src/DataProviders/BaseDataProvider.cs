/*
 * Gives data providers a shared base with a Refresh event, a dirty flag, a workspace reference and
 * the dispose pattern, where disposing drops Refresh subscribers.
 */
using System;

namespace Mimera.Htpd.Gui.DataProviders {
  /// <summary>
  ///   Abstract base class for data providers.
  /// </summary>
  public abstract class BaseDataProvider: IDisposable {
    protected bool disposed;

    ~BaseDataProvider() => Dispose(false);

    public virtual void PerformRefresh() {
      // Copying to a local keeps an unsubscribe between check and call from invoking null.
      var handler = Refresh;
      if (handler != null) {
        handler(this, EventArgs.Empty);
      }
    }

    public event EventHandler Refresh;

    #region IDisposable

    public void Dispose() {
      Dispose(true);
      // Cleanup already ran, so the finalizer is skipped.
      GC.SuppressFinalize(this);
    }

    #endregion

    private bool isDirty;

    public virtual bool IsDirty {
      get { return isDirty; }

      set { isDirty = value; }
    }
    private MLC.Workspace workspace;

    protected MLC.Workspace Workspace {
      get { return workspace; }

      set { workspace = value; }
    }

    /// <summary>
    /// Reports success without saving unless overridden.
    /// </summary>
    public virtual bool SaveToWorkspace() => true;

    protected virtual void Dispose(bool disposing) {
      // Repeat calls return early.
      if (disposed)
        return;
      if (disposing) {
        // Free other state (managed objects).
        Refresh = null;
      }

      disposed = true;
    }
  }
}
