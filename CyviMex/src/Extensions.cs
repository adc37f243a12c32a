/*
 * Wraps device-list and session calls from the ATM_Lib library in extension methods that CyviMex
 * code calls. GetAvailableATM turns a raw device listing into one entry per unit from
 * channel-suffixed names and serials. FilterFree narrows any such list to entries not yet opened.
 * ProcessStartUp reads a status word from a session, writes the matching command byte back and
 * then fires one of three callbacks. The methods share no state, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CyviMex
{
    namespace Extensions
    {
        using static ATM_Lib.ATM;
        using ATM_Lib.BMSP;

        public static class Extensions_Comm_BMSP
        {
            /// <summary>
            /// Returns an empty list when neither flag is set or when Get() reports failure. An
            /// entry counts only if its name and serial end in the same character. That character
            /// picks the channel: 'B' needs _485 and 'A' needs _SPI. The result holds at most one
            /// entry per serial with the suffix removed.
            /// </summary>
            public static _InfoList GetAvailableATM(this Comm_BMSP _this, bool _485, bool _SPI)
            {
                _InfoList ATM_a = new _InfoList();
                _InfoList ATM_el = new _InfoList();
                if ((_485 || _SPI) && ATM_el.Get())
                {
                    char last;
                    string SubSN = null;
                    string OtherSN = null;
                    string SubName = null;
                    string OtherName = null;
                    // Reads the captured last and SubSN/SubName. It sets OtherSN/OtherName only
                    // when the other channel is also requested, so they stay null for
                    // single-channel requests and the check below is skipped.
                    bool inner_check(char _ATMChannel, char _ATMChannelOther, bool _ATMChannelReq, bool _ATMChannelReqOther)
                    {
                        if (last == _ATMChannel && _ATMChannelReq)
                        {
                            if (_ATMChannelReqOther)
                            {
                                OtherSN = SubSN + _ATMChannelOther;
                                OtherName = SubName + _ATMChannelOther;
                            }
                            return true;
                        }
                        else
                            return false;
                    }


                    ATM_el.FilterType(E_FT_DEVICE.D_ATM_SPI);
                    ATM_el.FilterName(_this.DeviceFilterName);


                    foreach (_Info _i in ATM_el)
                    {
                        if (_i.Name.Length > 0 && _i.SN.Length > 0)
                            if (_i.Name.Last() == _i.SN.Last())
                            {
                                // Example: Name "Unit B" and SN "1234B" give last 'B', SubName
                                // "Unit " and SubSN "1234". With both flags set, OtherSN becomes
                                // "1234A" and OtherName becomes "Unit A".
                                last = _i.Name.Last();
                                SubName = _i.Name.Substring(0, _i.Name.Length - 1);
                                SubSN = _i.SN.Substring(0, _i.SN.Length - 1);
                                // Reset per entry so a value from an earlier entry cannot reach
                                // the exactly-once check.
                                OtherSN = null;
                                OtherName = null;

                                // Once one channel of a unit is listed, its other channel is
                                // skipped.
                                if (!ATM_a.Exists(_x => _x.SN.Equals(SubSN)))
                                {
                                    if (inner_check('B', 'A', _485, _SPI) || inner_check('A', 'B', _SPI, _485))
                                    {
                                        // When both channels are requested, the unit is listed
                                        // only if its other channel is listed exactly once.
                                        if (_485 && _SPI && (OtherSN != null && OtherName != null))
                                        {
                                            if (ATM_el.Count(_x => _x.SN == OtherSN && _x.Name == OtherName) != 1)
                                                continue;
                                        }
                                        // The listed entry itself is rewritten, so it also changes
                                        // inside ATM_el.
                                        _i.SN = SubSN;
                                        _i.Name = SubName.TrimEnd();
                                        ATM_a.Add(_i);
                                    }
                                }
                            }
                    }


                }
                return ATM_a;
            }
        }
        public static class Extensions_InfoList
        {
            public static _InfoList FilterFree(this _InfoList _This)
            {
                _InfoList ATM_b = new _InfoList();
                // Builds a new list, so the list passed in is left unchanged.
                ATM_b.AddRange(_This.Where(_x => !_x.IsOpened));
                return ATM_b;
            }
        }

        public static class _Session_BMSP
        {
            /// <summary>
            /// The command byte is written before the callback runs, and null callbacks are
            /// skipped. Error codes are cleared only when _ClearErrorsBMSP is true, but _OnError
            /// fires either way.
            /// </summary>
            public static UInt16 ProcessStartUp(this Session_BMSP _This, bool _ClearErrorsBMSP, Action _OnStartup, Action _OnRunning, Action _OnError)
            {
                UInt16 BMSP_status = _This.getDataWord(0);
                switch (BMSP_status)
                {
                    case 101:
                    case 102:
                        _This.setDataByte(0, 2); //Set StartUp

                        _OnStartup?.Invoke();
                        break;
                    case 1:
                    case 2:
                        _This.setDataByte(0, 4); //Set Run

                        _OnRunning?.Invoke();
                        break;
                    default:
                        {
                            if (_ClearErrorsBMSP)
                                _This.setDataByte(0, 11); //Clear Errors

                            _OnError?.Invoke();
                        }
                        break;
                }
                // Returns the status read at entry, not the byte just written.
                return BMSP_status;
            }
        }

    }
}
