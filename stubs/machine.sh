#!/bin/sh
# Stand-in for the Windows machine that the setup runs on, and for the setup's own part before each
# custom action. Under machine/ in the current folder, "install" lays out what the setup has
# installed and runs the post-install step with Mono's installutil; "uninstall" runs the uninstall
# step as the setup host does.
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
mkdir -p machine
cd machine
export programfiles="$PWD/Program Files" systemdrive="$PWD/C" MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$PWD/eventlog" PATH="$stubs:$PATH"
tour="Program Files/Visual Basic .NET Guided Tour"
case "$1" in
install)
	dotnet build -nologo -v q -o "$tour/setup" "$stubs/../GuidedTour2.Setup.PostInstall"
	mkdir -p "$tour/projects/taskmanagement/database" "Program Files/Internet Explorer" IIS/localhost/W3SVC/1/Root/TasksWS C/inetpub/wwwroot/TasksWS
	touch "$tour/projects/taskmanagement/database/tasks.mdb" IIS/localhost/W3SVC/1/Root/TasksWS/AppRoot
	cp "$stubs/iexplore.exe" "Program Files/Internet Explorer/"
	id aspnet >/dev/null 2>&1 || useradd aspnet
	mono /usr/lib/mono/4.5/installutil.exe "$tour/setup/GuidedTour2.Setup.PostInstall.dll"
	touch "$tour/setup/guidedtour2.setup.postinstall.InstallState"
	;;
uninstall)
	dotnet build -nologo -v q -o "$tour/setup" "$stubs/../GuidedTour2.Setup.Uninstall"
	csharp -r:System.Configuration.Install -r:"$tour/setup/GuidedTour2.Setup.Uninstall.dll" -e 'new GuidedTour2.Setup.Uninstall.CustomAction().Uninstall(new System.Collections.Hashtable());'
	;;
esac
