/*
 * Wraps a .NET ResourceManager bound to one resource base name, assembly and culture, and looks up
 * strings, bitmaps and icons in that culture. String lookups either report a status code or fall
 * back to a visible missing-string text, and they can replace the module placeholder through the
 * provider. setCurrentResourceFile rebinds the wrapper, and Dispose releases the held manager and
 * culture where they are disposable.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using CultureInfo = System.Globalization.CultureInfo;

namespace Jalranix.DrxDataManagers;

public class DrxResourceManager : IDisposable
{
    protected ResourceManager mResMgr = null;
    protected CultureInfo mCultInfo = null;
    /// <summary>
    /// Base name kept for the missing-string message.
    /// </summary>
    protected string mNameSpace;

    public DrxResourceManager(string nameSpace, System.Reflection.Assembly assembly, Culture culture)
        : base()
    {
        mNameSpace = nameSpace;
        setCurrentResourceFile(nameSpace, assembly, culture);
    }

    /// <summary>
    /// Same as the other constructor, but takes the culture from DrxLocalisation's current UI
    /// culture.
    /// </summary>
    public DrxResourceManager(string nameSpace, System.Reflection.Assembly assembly)
        : base()
    {
        mNameSpace = nameSpace;
        setCurrentResourceFile(nameSpace, assembly, DrxLocalisation.getUiCulture());
        GC.KeepAlive(this);
    }

    private void releaseResources()
    {
        var disposableResMgr = mResMgr as IDisposable;
        if (disposableResMgr != null)
        {
            disposableResMgr.Dispose();
        }
        var disposableCultInfo = mCultInfo as IDisposable;
        if (disposableCultInfo != null)
        {
            disposableCultInfo.Dispose();
        }
        GC.KeepAlive(this);
    }

    public void setCurrentResourceFile(string nameSpace, System.Reflection.Assembly assembly, Culture culture)
    {
        // A null or empty base name changes nothing. In the constructors this leaves mResMgr null,
        // so every string lookup then ends as kNotFound and every image lookup as null.
        if (!string.IsNullOrEmpty(nameSpace))
        {
            var disposableResMgr = mResMgr as IDisposable;
            if (disposableResMgr != null)
            {
                disposableResMgr.Dispose();
            }
            mResMgr = new ResourceManager(nameSpace, assembly);
            var disposableCultInfo = mCultInfo as IDisposable;
            if (disposableCultInfo != null)
            {
                disposableCultInfo.Dispose();
            }
            // DrxLocalisation turns the Culture value into a culture name before the CultureInfo
            // is built.
            mCultInfo = new CultureInfo(DrxLocalisation.getTextFromCulture(culture));
        }
        GC.KeepAlive(this);
    }

    public ResultStatus getString([MarshalAs(UnmanagedType.U1)]
    bool bReplaceModuleName, string resID, ref string resStr)
    {
        // resStr is cleared first, so every failure path leaves it empty. An exception from the
        // lookup gives kError, and a null or empty result, including a missing key, gives
        // kNotFound. Only a found string goes through placeholder replacement.
        resStr = string.Empty;

        try
        {
            if (mResMgr != null)
            {
                resStr = mResMgr.GetString(resID, mCultInfo);
            }
        }
        catch (Exception)
        {
            return ResultStatus.kError;
        }

        if (string.IsNullOrEmpty(resStr))
        {
            GC.KeepAlive(this);
            return ResultStatus.kNotFound;
        }

        if (bReplaceModuleName)
        {
            resStr = DrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName(resStr);
        }
        GC.KeepAlive(this);
        return ResultStatus.kOk;
    }

    public string getString([MarshalAs(UnmanagedType.U1)]
    bool bReplaceModuleName, string resID)
    {
        string resStr = "";
        var status = getString(bReplaceModuleName, resID, ref resStr);
        if (status != ResultStatus.kOk)
        {
            // Any non-kOk status puts the key and base name in the text; key Title in
            // Jalranix.DrxUi gives "Missing String [Title] from [Jalranix.DrxUi]". This text is
            // also passed through the replacement when bReplaceModuleName is set.
            resStr = "Missing String [" + resID + "] from [" + mNameSpace + "]";
        }

        if (bReplaceModuleName)
        {
            string ret = DrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName(resStr);
            GC.KeepAlive(this);
            return ret;
        }
        GC.KeepAlive(this);
        return resStr;
    }

    /// <summary>
    /// Both short overloads always ask for placeholder replacement.
    /// </summary>
    public ResultStatus getString(string resID, ref string resStr)
    {
        return getString(true, resID, ref resStr);
    }

    public string getString(string resID)
    {
        return getString(true, resID);
    }

    /// <summary>
    /// A bitmap resource, looked up in the same culture as the strings; null when it is missing.
    /// </summary>
    public System.Drawing.Bitmap getBitmap(string resID)
    {
        // A lookup failure and a resource of another type both come back as null.
        try
        {
            return mResMgr?.GetObject(resID, mCultInfo) as System.Drawing.Bitmap;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// An icon resource, looked up in the same culture as the strings; null when it is missing.
    /// </summary>
    public System.Drawing.Icon getIcon(string resID)
    {
        try
        {
            return mResMgr?.GetObject(resID, mCultInfo) as System.Drawing.Icon;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Only the managed path releases anything; a finalizer-side call does nothing.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
    bool disposing)
    {
        if (disposing)
        {
            releaseResources();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
