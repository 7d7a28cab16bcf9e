/*
 * Stand-in for the parts of the FenviRa 2.6 runtime that Debian's libpython3 does not hold, as
 * DortaTor.Vector.Scripting calls them (DortaTor.Vector.Scripting.dll.config maps the DLL names):
 * - kernel32 LoadLibrary, which preloads the runtime's DLLs: opens the library with dlopen when this
 *   system can load it (a Windows DLL gives NULL, which the caller ignores);
 * - Py_SetPythonHome with a narrow string: sets the home only when it holds a standard library for
 *   this interpreter, since the FenviRa26 folder holds none;
 * - PyObject_Str, which writes a type as Python 2 did ("<type 'int'>"), the form by which the
 *   bridge tells its wrapper classes apart;
 * - adipyarray26.dll, the array extension, over Python's array module (array.array).
 */
#define PY_SSIZE_T_CLEAN
#include <Python.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

EXPORT void *LoadLibrary(const uint16_t *path)
{
    char buffer[4096];
    size_t n = 0;
    for (; path != NULL && *path != 0 && n + 3 < sizeof buffer; path++)
    {
        uint16_t c = *path;
        if (c == '\\')
            c = '/';
        if (c < 0x80)
            buffer[n++] = (char)c;
        else if (c < 0x800)
        {
            buffer[n++] = (char)(0xC0 | (c >> 6));
            buffer[n++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            buffer[n++] = (char)(0xE0 | (c >> 12));
            buffer[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            buffer[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    buffer[n] = 0;
    return dlopen(buffer, RTLD_NOW | RTLD_GLOBAL);
}

EXPORT void Fenvira_SetPythonHome(const char *home)
{
    char probe[4096];
    snprintf(probe, sizeof probe, "%s/lib/python%d.%d/os.py", home, PY_MAJOR_VERSION, PY_MINOR_VERSION);
    if (access(probe, R_OK) == 0)
    {
        /* The interpreter keeps the pointer, so the decoded copy is never freed. */
        wchar_t *wide = Py_DecodeLocale(home, NULL);
        if (wide != NULL)
            Py_SetPythonHome(wide);
    }
}

EXPORT PyObject *Fenvira_PyObject_Str(PyObject *o)
{
    if (o != NULL && PyType_Check(o))
    {
        PyObject *name = PyObject_GetAttrString(o, "__name__");
        if (name == NULL)
            return NULL;
        PyObject *text = PyUnicode_FromFormat("<type '%U'>", name);
        Py_DECREF(name);
        return text;
    }
    return PyObject_Str(o);
}

/* NumPy type numbers that the bridge uses, and the array module's type codes for them. */
static const struct { int npy; char code; } types[] = {
    { 12, 'd' }, { 11, 'f' }, { 5, 'i' }, { 7, 'i' }, { 3, 'h' }, { 2, 'B' }, { 6, 'I' }, { 4, 'H' },
};

static PyObject *array_type(void)
{
    PyObject *module = PyImport_ImportModule("array");
    if (module == NULL)
        return NULL;
    PyObject *type = PyObject_GetAttrString(module, "array");
    Py_DECREF(module);
    return type;
}

EXPORT const char *DalleZa_GetVersion(void)
{
    return "array module stand-in";
}

EXPORT int DalleZaArray_Import(void)
{
    PyObject *type = array_type();
    if (type == NULL)
        return -1;
    Py_DECREF(type);
    return 0;
}

EXPORT int DalleZaArray_Size(PyObject *o)
{
    return (int)PyObject_Length(o);
}

EXPORT int DalleZaArray_GetType(PyObject *o)
{
    PyObject *code = PyObject_GetAttrString(o, "typecode");
    if (code == NULL)
        return -1;
    const char *text = PyUnicode_AsUTF8(code);
    int npy = -1;
    for (size_t i = 0; text != NULL && i < sizeof types / sizeof types[0]; i++)
        if (types[i].code == text[0])
        {
            npy = types[i].npy;
            break;
        }
    Py_DECREF(code);
    return npy;
}

EXPORT PyObject *DalleZaArray_FromArray(const void *values, int length, int type)
{
    char code[2] = { 0, 0 };
    for (size_t i = 0; i < sizeof types / sizeof types[0]; i++)
        if (types[i].npy == type)
            code[0] = types[i].code;
    if (code[0] == 0)
    {
        PyErr_Format(PyExc_TypeError, "array type %d is not supported", type);
        return NULL;
    }
    PyObject *arrayType = array_type();
    if (arrayType == NULL)
        return NULL;
    PyObject *array = PyObject_CallFunction(arrayType, "s", code);
    Py_DECREF(arrayType);
    if (array == NULL)
        return NULL;
    Py_ssize_t itemSize = code[0] == 'd' ? 8 : code[0] == 'h' || code[0] == 'H' ? 2 : code[0] == 'B' ? 1 : 4;
    PyObject *result = PyObject_CallMethod(array, "frombytes", "y#", (const char *)values, (Py_ssize_t)length * itemSize);
    if (result == NULL)
    {
        Py_DECREF(array);
        return NULL;
    }
    Py_DECREF(result);
    return array;
}

EXPORT int DalleZaArray_ToArray(PyObject *o, void *values, int length)
{
    Py_buffer view;
    if (PyObject_GetBuffer(o, &view, PyBUF_SIMPLE) != 0)
        return -1;
    Py_ssize_t count = PyObject_Length(o);
    Py_ssize_t itemSize = count > 0 ? view.len / count : 0;
    Py_ssize_t bytes = (count < length ? count : length) * itemSize;
    memcpy(values, view.buf, (size_t)bytes);
    PyBuffer_Release(&view);
    return 0;
}
