/*
 * Contract for the detection web service. Methods take image bytes, some also take a mask, and
 * they return detections; it is disposable.
 */
namespace AlarmPreview.Interfaces
{
    using Rallano.IDS.Models.WebService;
    using System;
    using System.Collections.Generic;

    public interface IWebClient : IDisposable
    {
        Detection DetectObject(byte[] imageByteArray);
        List<Detection> DetectObjectsWithMask(byte[] imageByteArray, byte[] maskByteArray);
        Detection DetectGun(byte[] imageByteArray);
        List<Detection> DetectGunWithMask(byte[] imageByteArray, byte[] maskByteArray);
    }
}
