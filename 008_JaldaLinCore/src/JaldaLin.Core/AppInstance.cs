/*
 * Plain record for one peer instance: a Guid, an address, a name, two flags and an integer
 * timestamp.
 */
using System;
using System.Runtime.CompilerServices;

namespace JaldaLin
{
    public class AppInstance
    {
        public Guid Id { get; set; }
        public string Address { get; set; }
        public string Name { get; set; }
        public bool IsGiver { get; set; }
        public bool IsLeaved { get; set; }
        public int TimeStamp { get; set; }
    }
}
