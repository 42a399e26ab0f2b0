% Tests of src/lib/timedomain/timedomain.m, run with octave-cli: each case writes its own curve to
% TDInput.txt in a temporary folder, runs timedomain there and reads TDresult.txt.
1;

function lines = run_case(x)
    folder = tempname();
    mkdir(folder);
    old = cd(folder);
    fid = fopen('TDInput.txt', 'w');
    fprintf(fid, '%g\n', x);
    fclose(fid);
    timedomain;
    lines = strsplit(fileread('TDresult.txt'), "\n", 'CollapseDelimiters', false);
    cd(old);
    confirm_recursive_rmdir(false);
    rmdir(folder, 's');
end

function ok = check(name, lines, expected)
    lines = lines(end-numel(expected):end-1);
    ok = isequal(lines, expected);
    if ok
        printf('ok     %s\n', name);
    else
        printf('FAILED %s: got %s, expected %s\n', name, strjoin(lines, ' '), ...
            strjoin(expected, ' '));
    end
end

addpath(fullfile(fileparts(mfilename('fullpath')), '..', 'src', 'lib', 'timedomain'));
fs = 50;
rest = 20 * ones(30 * fs, 1);
occlusion = ones(30 * fs, 1);
hyperemia = [linspace(20, 60, 101), linspace(60, 30, 1500)]';

results = [];
Qh = mean(hyperemia(1:30 * fs));
results(end+1) = check('normal recording', run_case([rest; occlusion; hyperemia]), ...
    {'Qr = 20.00', 'Qp1 = 60.00', sprintf('Qh = %.2f', Qh), 'F1 = 3.00', sprintf('F2 = %.2f', Qh / 20), ...
    'Interval R = 30.0 s', '', '**', '3.00', sprintf('%.2f', Qh / 20), '0', '0'});
results(end+1) = check('interval R under 10 s', run_case([rest(1:5 * fs); occlusion; hyperemia]), ...
    {'3.00', sprintf('%.2f', Qh / 20), '0', '1'});
results(end+1) = check('no drop', run_case([rest; rest]), {'0.00', '0.00', '1', '0'});
results(end+1) = check('flow still rising at the window end', ...
    run_case([rest; occlusion; linspace(20, 60, 31 * fs)']), {'0.00', '0.00', '2', '0'});
results(end+1) = check('ending during occlusion', run_case([rest; occlusion]), {'0.00', '0.00', '3', '0'});
results(end+1) = check('ending inside the window', run_case([rest; occlusion; hyperemia(1:10 * fs)]), ...
    {'Qr = 20.00', 'Qp1 = 0.00', 'Qh = 0.00', 'F1 = 0.00', 'F2 = 0.00', 'Interval R = 30.0 s', '', '**', ...
    '0.00', '0.00', '3', '0'});
results(end+1) = check('empty file', run_case([]), {'0.00', '0.00', '3', '0'});

printf('%d passed, %d failed\n', sum(results), sum(!results));
exit(any(!results));
