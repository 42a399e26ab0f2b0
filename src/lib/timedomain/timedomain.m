% Time domain analysis of a post-occlusion recording: rest (interval R), occlusion, release and
% hyperemia. Reads TDInput.txt in the current folder, one flow value per line, fs values a second,
% and writes TDresult.txt: Qr, Qp1, Qh, F1 = Qp1/Qr, F2 = Qh/Qr and interval R, an empty line, **,
% then F1, F2, err and warn. err 1: interval R edge unclear; err 2: peak point unclear; err 3:
% measuring stopped too early; warn 1: interval R shorter than 10 s.
fs = 50;
fid = fopen('TDInput.txt', 'r');
x = fscanf(fid, '%f');
fclose(fid);

Qr = 0; Qp1 = 0; Qh = 0; F1 = 0; F2 = 0; R = 0; err = 0; warn = 0;
if numel(x) < fs
    err = 3;
else
    r0 = mean(x(1:fs));
    k = find(x < r0 / 2, 1);
    if isempty(k) || r0 <= 0
        err = 1;
    else
        Qr = mean(x(1:k-1));
        R = (k - 1) / fs;
        if R < 10
            warn = 1;
        end
        m = k + find(x(k+1:end) >= Qr, 1);
        if isempty(m) || m + 30 * fs - 1 > numel(x)
            err = 3;
        else
            w = x(m:m + 30 * fs - 1);
            [Qp1, p] = max(w);
            if p > 29 * fs
                err = 2;
            else
                Qh = mean(w);
                F1 = Qp1 / Qr;
                F2 = Qh / Qr;
            end
        end
    end
end

fid = fopen('TDresult.txt', 'w');
fprintf(fid, 'Qr = %.2f\nQp1 = %.2f\nQh = %.2f\nF1 = %.2f\nF2 = %.2f\nInterval R = %.1f s\n\n', ...
    Qr, Qp1, Qh, F1, F2, R);
fprintf(fid, '**\n%.2f\n%.2f\n%d\n%d\n', F1, F2, err, warn);
fclose(fid);
