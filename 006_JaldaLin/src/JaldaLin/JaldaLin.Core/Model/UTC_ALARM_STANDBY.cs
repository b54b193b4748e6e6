/*
 * Standby codes ON = 1 and OFF = 2; zero has no name.
 */
namespace JaldaLin
{
    public enum UTC_ALARM_STANDBY
    {
        ON = 0x01,
        OFF = 0x02,
    }
}
