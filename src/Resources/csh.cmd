@cscript //nologo "%~dp0ESC.wsf" %*
