/* Stands in for MinSquareDLL.dll, the least-squares library of the PTZ calibration (ВидеоКлиент.Логика
 * MinSquareImport, ZoomCalculator, ДиспетчерПодчинённойКамеры).
 * Zoom: zoom as a function of the view angle, fitted to the calibration points by least squares with two models,
 *   algorithm 1: zoom = a1 + a2*angle + a3*angle^2, algorithm 2: zoom = a1 + a2/angle + a3/angle^2;
 *   FindZoomCoeff keeps the model with the smaller squared error.
 * Slave camera: pan and tilt as polynomials in the fixed camera's picture point (x, y), of degree 2 (1, x, y, x^2,
 *   xy, y^2) when there are 6 points or more and they fix it, else of degree 1 (1, x, y). */
#include <stdlib.h>
#include <math.h>

enum { OK_CODE = 1, TOO_LITTLE_POINTS, ALGORITM_NO_NOT_FOUND, TRANSFORMATION_NOT_FOUND, UNCORRECT_ALGORITM_NO, NULL_POINTER,
       OUT_OF_MEMORY };

typedef struct { double *angle, *zoom; int pointsCount; } ZoomValues;
typedef struct { double *XEtal, *YEtal, *Pan, *Tilt; int CoordCount; } Coordinats;

/* solves the normal equations of min |A c - b|^2, rows of A given by terms(); 0 when they are singular */
static int least_squares(int n, int m, void (*terms)(const void *in, int i, double *row), const void *in, const double *b,
                         double *c)
{
    double N[6][7] = { { 0 } }, row[6];
    for (int i = 0; i < n; i++) {
        terms(in, i, row);
        for (int j = 0; j < m; j++) {
            for (int k = 0; k < m; k++)
                N[j][k] += row[j] * row[k];
            N[j][m] += row[j] * b[i];
        }
    }
    for (int j = 0; j < m; j++) {
        int p = j;
        for (int r = j + 1; r < m; r++)
            if (fabs(N[r][j]) > fabs(N[p][j]))
                p = r;
        if (fabs(N[p][j]) < 1e-12)
            return 0;
        for (int k = 0; k <= m; k++) {
            double t = N[j][k];
            N[j][k] = N[p][k];
            N[p][k] = t;
        }
        for (int r = 0; r < m; r++)
            if (r != j) {
                double f = N[r][j] / N[j][j];
                for (int k = j; k <= m; k++)
                    N[r][k] -= f * N[j][k];
            }
    }
    for (int j = 0; j < m; j++)
        c[j] = N[j][m] / N[j][j];
    return 1;
}

/* ---- zoom ---- */
static int zoom_model(double angle, int algoritmNo, double *x)
{
    if (algoritmNo == 1)
        *x = angle;
    else if (algoritmNo == 2 && angle != 0)
        *x = 1 / angle;
    else
        return algoritmNo == 2 ? TRANSFORMATION_NOT_FOUND : UNCORRECT_ALGORITM_NO;
    return OK_CODE;
}

typedef struct { const double *angle; int algoritmNo; } zoom_fit;
static void zoom_terms(const void *in, int i, double *row)
{
    const zoom_fit *fit = in;
    double x = 0;
    zoom_model(fit->angle[i], fit->algoritmNo, &x);
    row[0] = 1;
    row[1] = x;
    row[2] = x * x;
}

int FindZoomCoeff(ZoomValues values, double **coefficients, int *algoritmNo)
{
    if (!values.angle || !values.zoom || !coefficients || !algoritmNo)
        return NULL_POINTER;
    *coefficients = NULL;
    if (values.pointsCount < 3)
        return TOO_LITTLE_POINTS;
    double best[3] = { 0 }, bestError = INFINITY, c[3];
    int bestNo = 0;
    for (int no = 1; no <= 2; no++) {
        int usable = 1;
        for (int i = 0; i < values.pointsCount; i++)
            if (zoom_model(values.angle[i], no, &c[0]) != OK_CODE)
                usable = 0;
        zoom_fit fit = { values.angle, no };
        if (!usable || !least_squares(values.pointsCount, 3, zoom_terms, &fit, values.zoom, c))
            continue;
        double error = 0, x = 0;
        for (int i = 0; i < values.pointsCount; i++) {
            zoom_model(values.angle[i], no, &x);
            error += pow(c[0] + c[1] * x + c[2] * x * x - values.zoom[i], 2);
        }
        if (error < bestError) {
            bestError = error;
            bestNo = no;
            best[0] = c[0], best[1] = c[1], best[2] = c[2];
        }
    }
    if (!bestNo)
        return TRANSFORMATION_NOT_FOUND;
    if (!(*coefficients = malloc(3 * sizeof(double))))
        return OUT_OF_MEMORY;
    for (int i = 0; i < 3; i++)
        (*coefficients)[i] = best[i];
    *algoritmNo = bestNo;
    return OK_CODE;
}

int GetNewZoom(double **coefficients, double angle, double *zoom, int algoritmNo)
{
    if (!coefficients || !*coefficients || !zoom)
        return NULL_POINTER;
    double x, *a = *coefficients;
    int code = zoom_model(angle, algoritmNo, &x);
    if (code == OK_CODE)
        *zoom = a[0] + a[1] * x + a[2] * x * x;
    return code;
}

void FreeMemoryZoomCalc(double **coefficients, int algoritmNo)
{
    (void)algoritmNo;
    if (coefficients) {
        free(*coefficients);
        *coefficients = NULL;
    }
}

int InicializeCoeff(double **coefficients, double a1, double a2, double a3, int algoritmNo)
{
    if (!coefficients)
        return NULL_POINTER;
    if (algoritmNo != 1 && algoritmNo != 2)
        return UNCORRECT_ALGORITM_NO;
    if (!(*coefficients = malloc(3 * sizeof(double))))
        return OUT_OF_MEMORY;
    (*coefficients)[0] = a1, (*coefficients)[1] = a2, (*coefficients)[2] = a3;
    return OK_CODE;
}

void GetCoeff(double **coefficients, double *a1, double *a2, double *a3, int algoritmNo)
{
    (void)algoritmNo;
    if (coefficients && *coefficients)
        *a1 = (*coefficients)[0], *a2 = (*coefficients)[1], *a3 = (*coefficients)[2];
}

/* ---- slave camera: coefficients are pan's terms, then tilt's ---- */
static int terms_count(unsigned degree) { return degree == 2 ? 6 : 3; }

static void point_terms(double x, double y, unsigned degree, double *row)
{
    row[0] = 1, row[1] = x, row[2] = y;
    if (degree == 2)
        row[3] = x * x, row[4] = x * y, row[5] = y * y;
}

typedef struct { const Coordinats *crd; unsigned degree; } xy_fit;
static void xy_terms(const void *in, int i, double *row)
{
    const xy_fit *fit = in;
    point_terms(fit->crd->XEtal[i], fit->crd->YEtal[i], fit->degree, row);
}

int FindCoeffPreobr(Coordinats crd, double **coef, unsigned *stepenPreobrazovania)
{
    if (!crd.XEtal || !crd.YEtal || !crd.Pan || !crd.Tilt || !coef || !stepenPreobrazovania)
        return NULL_POINTER;
    if (crd.CoordCount < 3)
        return TOO_LITTLE_POINTS;
    double c[12];
    for (unsigned degree = crd.CoordCount >= 6 ? 2 : 1; degree >= 1; degree--) {
        int m = terms_count(degree);
        xy_fit fit = { &crd, degree };
        if (least_squares(crd.CoordCount, m, xy_terms, &fit, crd.Pan, c) &&
            least_squares(crd.CoordCount, m, xy_terms, &fit, crd.Tilt, c + m)) {
            if (!(*coef = malloc(2 * m * sizeof(double))))
                return OUT_OF_MEMORY;
            for (int i = 0; i < 2 * m; i++)
                (*coef)[i] = c[i];
            *stepenPreobrazovania = degree;
            return OK_CODE;
        }
    }
    return TRANSFORMATION_NOT_FOUND;
}

int GetNewWheelTilt(double **coef, double X, double Y, unsigned stepenPreobrazovania, double *Pan, double *Tilt)
{
    if (!coef || !*coef || !Pan || !Tilt)
        return NULL_POINTER;
    if (stepenPreobrazovania != 1 && stepenPreobrazovania != 2)
        return UNCORRECT_ALGORITM_NO;
    int m = terms_count(stepenPreobrazovania);
    double row[6];
    point_terms(X, Y, stepenPreobrazovania, row);
    *Pan = *Tilt = 0;
    for (int i = 0; i < m; i++) {
        *Pan += (*coef)[i] * row[i];
        *Tilt += (*coef)[m + i] * row[i];
    }
    return OK_CODE;
}

void FreeMemory(double **Coefficients, unsigned stepenPreobrazovania)
{
    (void)stepenPreobrazovania;
    if (Coefficients) {
        free(*Coefficients);
        *Coefficients = NULL;
    }
}
