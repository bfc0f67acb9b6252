/*
 * Maps a 1-based number to an entry of a fixed 30-entry table and back, by position alone.
 */
using System;

namespace MCDx7000_FactorySettingsEditor.Converter
{
    public static class FpsToReg
    {
        /// <summary>
        /// A value not in the table yields 0, since IndexOf returns -1.
        /// </summary>
        public static ushort FromReg(ushort registerValue)
        {
            return (ushort)(Array.IndexOf<ushort>(LookUp, registerValue)+1);
        }

        public static ushort ToReg(ushort frameRate)
        {
            return LookUp[frameRate - 1];
        }
        private static ushort[] LookUp = { 0x83E0, 0x41D2, 0x2BE8, 0x20F8, 0x1A5E, 0x15F9, 0x12D4, 0x107C, 0x0EA6, 0x0D2E, 0x0BFC, 0x0AFC, 0x0A24, 0x096A, 0x08CA, 0x083E, 0x07C1, 0x0753, 0x06F0, 0x0695, 0x064A, 0x05FF, 0x05B9, 0x057D, 0x0546, 0x0514, 0x04E2, 0x04B5, 0x048D, 0x0465 };
     }
}
