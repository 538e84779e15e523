/*
 * Handle that undoes one registration, and a holder keeping a list of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QFramework
{
    public interface IUnRegister
    {
        void UnRegister();
    }

    public interface IUnRegisterList
    {
        List<IUnRegister> UnregisterList { get; }
    }

}
