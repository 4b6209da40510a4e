/* Stand-in for the native device library ifdevice4j: no device is driven here; the log call
 * only prints the text it gets to standard output. Built by ifponto.csproj as libifdevice4j.so. */
#include <stdio.h>

void verboseC(const char *text)
{
    fputs(text, stdout);
    fflush(stdout);
}
