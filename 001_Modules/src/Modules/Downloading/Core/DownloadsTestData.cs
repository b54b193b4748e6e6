/*
 * Sample release-notes and index.txt text for exercising the parsers. Both hold lines that start
 * with "#" among the data lines, and blank lines at the start and end.
 */
namespace JaldaLin
{
    public static class DownloadsTestData
    {
        public static string CurrentReleaseNotes = @"
###############################################
# comment
<h2>Firmware V5.9.102</h2>
- line 5_9_102_a<br>
- line 5_9_102_a<br>

#this also works
<h2>Firmware V5.9.103</h2>
- line 5_9_103_a<br>
- line 5_9_103_a<br>

<h2>Firmware V5.8.9</h2>
- line 5_8_9_a<br>
- line 5_8_9_a<br>

# end file
";

        public static string CurrentIndexTxt = @"
###############################################
###############################################
# example index.txt file for current firmwares
ART6_LPC4330_5.9.1.U_SELMEREL_2019-10-25_15-17.FR2
AX1_LPC4330_5.9.0.U_SELMEREL_2019-10-25_15-14.FR2
AX3_LPC4330_5.9.0.U_SELMEREL_2019-10-25_15-13.FR2
AX3_LPC4330_5.8.9.U_SELMEREL_2019-10-25_15-13.FR2
###############################################
###############################################
";
    }
}
