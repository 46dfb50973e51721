/*
 * Declares one parameterless setup hook that a singleton type implements.
 */
using UnityEngine;


namespace com.norriria.gameworks
{
    public interface ISingleton
    {
        void OnSingletonInit();
    }
}
