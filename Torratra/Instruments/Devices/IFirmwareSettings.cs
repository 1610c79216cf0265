/*
 * Two asynchronous operations each take an ERR and a string and return an ERR paired with a
 * string.
 */
using System;
using System.Threading.Tasks;
using Torratra.DataTypes;

namespace Torratra.Instruments.Devices
{
    public interface IFirmwareSettings
    {
        string Response { get; set; }
        Task<Tuple<ERR, string>> EepromUpdate(ERR err, string arg);
        Task<Tuple<ERR, string>> DeviceModel(ERR err, string arg);
    }
}
