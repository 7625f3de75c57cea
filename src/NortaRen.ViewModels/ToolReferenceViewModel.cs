/*
 * Wraps a native tool reference reached through a model proxy and exposes its Number and
 * Projection fields as editable int and double child view models. Each child is built from the
 * proxy, its property name and the address of the native field. A destroyer is registered for each
 * child, so disposing clears the property, notifies bindings and disposes the child. A helper
 * turns an icon handle into a square bitmap, or into a solid red placeholder when the handle is
 * null.
 */
#pragma warning disable 108

using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ManagedUI.Interop;

namespace NortaRen.ViewModels
{
  public class ToolReferenceViewModel : NativeBackedViewModel
  {
    bool m_IsDisposed;
    EditableIntViewModel m_Number;

    EditableDoubleViewModel m_Projection;

    public unsafe ToolReferenceViewModel(IObservableModelProxy* pProxy)
      : base((IToolReference*)pProxy)
    {
      CreateINotifyPropertyChangedProperties_();
    }

    public EditableIntViewModel Number
    {
      get
      {
        return m_Number;
      }
    }

    public EditableDoubleViewModel Projection
    {
      get
      {
        return m_Projection;
      }
    }

    void Dispose_()
    {
      if(!m_IsDisposed)
      {
        m_IsDisposed = true;
      }
    }

    unsafe void CreateINotifyPropertyChangedProperties_()
    {
      // Passing &RawNativeModel->Number hands the child the address of the field inside the native
      // object, not its value.
      m_Number = new EditableIntViewModel(m_pModelProxy, "Number", &RawNativeModel->Number);
      RegisterPropertyDestroyer(DestroyNumberProperty);
      m_Projection = new EditableDoubleViewModel(m_pModelProxy, "Projection", &RawNativeModel->Projection);
      RegisterPropertyDestroyer(DestroyProjectionProperty);
    }

    void DestroyNumberProperty()
    {
      m_InPropertyDestroyer = true;
      EditableIntViewModel value = m_Number;
      m_Number = null;
      RaisePropertyChanged("Number");
      if(value != null)
      {
        value.Dispose();
      }
      GC.KeepAlive(this);
    }

    void DestroyProjectionProperty()
    {
      m_InPropertyDestroyer = true;
      EditableDoubleViewModel value = m_Projection;
      m_Projection = null;
      RaisePropertyChanged("Projection");
      if(value != null)
      {
        value.Dispose();
      }
      GC.KeepAlive(this);
    }

    unsafe BitmapSource CreateBitmapSourceFromHIcon(HICON__* icon, int size)
    {
      BitmapSource result;
      if(icon == null)
      {
        // With Indexed1 each byte holds eight pixels, so a size of 32 gives a stride of 4 and a
        // 128-byte zeroed array; every pixel is index 0, which the one-entry palette maps to red.
        int stride = size / 8;
        byte[] pixels = new byte[stride * size];
        List<Color> colors = new List<Color>();
        Color red = Colors.Red;
        colors.Add(red);
        BitmapPalette palette = new BitmapPalette(colors);
        PixelFormat pf = PixelFormats.Indexed1;
        result = BitmapSource.Create(size, size, 96.0, 96.0, pf, palette, pixels, stride);
        GC.KeepAlive(this);
        return result;
      }

      // The icon is rendered scaled to size by size, and the whole rectangle from (0,0) is taken
      // as the source.
      BitmapSizeOptions sizeOptions = BitmapSizeOptions.FromWidthAndHeight(size, size);
      Int32Rect sourceRect = new Int32Rect(0, 0, size, size);
      result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(new IntPtr(icon), sourceRect, sizeOptions);
      GC.KeepAlive(this);
      return result;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if(disposing)
      {
        try
        {
          if(!m_IsDisposed)
          {
            m_IsDisposed = true;
          }
        }
        finally
        {
          // This sits in a finally, so the base cleanup runs even if the local step throws.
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
  }
}
