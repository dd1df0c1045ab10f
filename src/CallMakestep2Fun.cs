/*
 * Runs makeStep2 on the held algorithm object when Dispose is called, so a using block performs
 * that step on exit, even after an exception.
 */
using System;
using Jalranix.BrxDataManagers;


internal class CallMakestep2Fun : IDisposable
{
    BrxAlgorithmDetectElements mAlgo;

    public CallMakestep2Fun(BrxAlgorithmDetectElements algo)
    { mAlgo = algo; }

    protected virtual void Dispose(bool disposing)
    {
        if (true == disposing)
        {
            mAlgo.makeStep2();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
