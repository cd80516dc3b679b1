/*
 * Disposable contract for sending image bytes, optionally with a mask, for object or gun
 * detection. Only the masked object call returns a list.
 */
using System;
using System.Collections.Generic;
using Rallano.IDS.Models.WebService;

namespace Rallano.IDS.Interfaces
{
    public interface IWebClient : IDisposable
    {
        Detection DetectObject(byte[] imageByteArray);
        List<Detection> DetectObjectsWithMask(byte[] imageByteArray, byte[] maskByteArray);
        Detection DetectGun(byte[] imageByteArray);
        Detection DetectGunWithMask(byte[] imageByteArray, byte[] maskByteArray);
    }
}
