# Stand-in for the os module of IronPython's Python standard library (the IronPython.StdLib package, which no
# registry here serves). It holds what the IronPython script runner and its scripts use: the operating system's
# functions and environ of IronPython's built-in nt (Windows) or posix module.
import sys

if sys.platform == 'win32':
    from nt import *
    import nt as _system
    sep = '\\'
    pathsep = ';'
else:
    from posix import *
    import posix as _system
    sep = '/'
    pathsep = ':'

environ = _system.environ
name = _system.__name__
