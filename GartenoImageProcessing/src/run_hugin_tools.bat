@echo off
rem Stitches the JPEG photos in folder %1 into the panorama %2 with Hugin's command-line tools.
pto_gen -o "%~1/project.pto" "%~1"/*.jpg || exit /b 1
cpfind --multirow -o "%~1/project.pto" "%~1/project.pto" || exit /b 1
cpclean -o "%~1/project.pto" "%~1/project.pto" || exit /b 1
autooptimiser -a -m -l -s -o "%~1/project.pto" "%~1/project.pto" || exit /b 1
pano_modify --canvas=AUTO --crop=AUTO -o "%~1/project.pto" "%~1/project.pto" || exit /b 1
nona -m TIFF_m -o "%~1/remapped" "%~1/project.pto" || exit /b 1
enblend -o "%~2" "%~1"/remapped*.tif || exit /b 1
