@echo off
rem Runs timedomain.m in this folder under MATLAB: it reads TDInput.txt and writes TDresult.txt.
cd /d "%~dp0"
matlab -nosplash -nodesktop -minimize -wait -r "try, timedomain; catch, end; exit"
