/*
 * Holds two plain data types: camera viewing parameters pairing a TimeGap with a FullFareme flag,
 * and a user record with name, password and level, which the server client multiplies by ten at
 * login.
 */
using System;
using System.Xml.Serialization;

namespace vi
{
    public struct ПараметрыПросмотраКамеры
    {
        public UInt32 TimeGap;
        public bool FullFareme;

        public ПараметрыПросмотраКамеры(UInt32 TimeGap, bool FullFareme)
        {
            this.TimeGap = TimeGap;
            this.FullFareme = FullFareme;
        }
    }

    public class User
    {
        public string Name;
        public string Password;
        public int Level;

        public User(string Name, string Password, int Level)
        {
            this.Name = Name;
            this.Password = Password;
            this.Level = Level;
        }
    }
}
