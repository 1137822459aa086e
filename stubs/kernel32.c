/* Stand-in for the kernel32 console calls of River.Core's WindowsAPI, which Linux does not have.
   Mono's dllmap (River.Core.dll.config) loads it in place of kernel32.dll; Ctrl+C becomes SIGINT. */
#include <signal.h>
#include <sys/types.h>

static pid_t attached;

int AttachConsole(int pid)
{
    attached = pid;
    return 1;
}

/* With no handler, add = 1 makes this process ignore Ctrl+C, add = 0 restores it. */
int SetConsoleCtrlHandler(void *handler, int add)
{
    if (handler == 0)
        signal(SIGINT, add ? SIG_IGN : SIG_DFL);
    return 1;
}

int GenerateConsoleCtrlEvent(unsigned int event, unsigned int group)
{
    return attached > 0 && kill(attached, SIGINT) == 0;
}

int FreeConsole(void)
{
    attached = 0;
    return 1;
}
