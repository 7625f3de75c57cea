/*
 * Supplies the disposal override and the Name destroyer for HolderReferenceViewModel.
 */
using System;
using System.Runtime.ExceptionServices;
using ManagedUI.Interop;

namespace NortaRen.ViewModels
{

public partial class HolderReferenceViewModel
{
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				if (!m_IsDisposed)
				{
					m_IsDisposed = true;
				}
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			try
			{
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}

	/// <summary>
	/// Clears m_Name and raises PropertyChanged before disposing the old value, so bound views see
	/// null before the object is torn down. It runs once, through the base destroyer list.
	/// </summary>
	private void DestroyNameProperty()
	{
		m_InPropertyDestroyer = true;
		var _raw_Name = m_Name;
		m_Name = null;
		RaisePropertyChanged("Name");
		if (_raw_Name != null)
		{
			_raw_Name.Dispose();
		}
		GC.KeepAlive(this);
	}
}

} // namespace NortaRen.ViewModels
