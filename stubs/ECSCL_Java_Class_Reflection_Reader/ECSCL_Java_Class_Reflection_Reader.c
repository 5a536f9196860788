/*
 * ECSCL_Java_Class_Reflection_Reader: a small stand-in for the native class reader that
 * src/Importer/GiftImporter.cs loads by DllImport("ECSCL_Java_Class_Reflection_Reader.dll",
 * EntryPoint = "runJavaReflectionScript"). The tool it replaces is outside code that can't be
 * had; this one is written from its caller. It runs no script: it reads the .java files of the
 * folder named by arguments[0] itself and writes, into the working folder (created when missing)
 * under the name arguments[2], a JSON array with one object per class: "ClassName" and "Fields",
 * a {"fieldName": "type"} object per field the class declares, types as written in the source.
 * That is the shape GiftImporter.createNewObject reads. arguments[1], the package name, and the
 * script name are not needed for that.
 *
 * Build here:         gcc -shared -fPIC -O2 -o libECSCL_Java_Class_Reflection_Reader.so ECSCL_Java_Class_Reflection_Reader.c
 * Build for Windows:  cl /LD /O2 ECSCL_Java_Class_Reflection_Reader.c /Fe:ECSCL_Java_Class_Reflection_Reader.dll
 *                     (a 64-bit build for a 64-bit process), and put the DLL beside SimileWorkbench.exe.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#include <direct.h>
#include <windows.h>
#define EXPORT __declspec(dllexport)
#define CALLCONV __stdcall /* the DllImport declares no calling convention: Winapi */
#define SEPARATOR "\\"
#else
#include <dirent.h>
#include <sys/stat.h>
#define EXPORT __attribute__((visibility("default")))
#define CALLCONV
#define SEPARATOR "/"
#endif

#if defined(_MSC_VER) && defined(_M_IX86)
#pragma comment(linker, "/EXPORT:runJavaReflectionScript=_runJavaReflectionScript@16")
#endif

/* ---- growing text ---------------------------------------------------------------------- */

typedef struct { char *data; size_t len, cap; } Text;

static void text_put(Text *t, const char *s, size_t n)
{
    if (t->len + n + 1 > t->cap) {
        size_t cap = t->cap ? t->cap : 256;
        while (t->len + n + 1 > cap)
            cap *= 2;
        t->data = realloc(t->data, cap);
        if (!t->data)
            abort();
        t->cap = cap;
    }
    memcpy(t->data + t->len, s, n);
    t->len += n;
    t->data[t->len] = '\0';
}

static void text_str(Text *t, const char *s) { text_put(t, s, strlen(s)); }

static void json_string(Text *t, const char *s, size_t n)
{
    size_t i;
    text_put(t, "\"", 1);
    for (i = 0; i < n; i++) {
        if (s[i] == '"' || s[i] == '\\')
            text_put(t, "\\", 1);
        text_put(t, s + i, 1);
    }
    text_put(t, "\"", 1);
}

/* ---- the source without comments, and with string and char literals emptied ----------- */

static char *clean_source(const char *s)
{
    Text out = { 0 };
    text_put(&out, "", 0);
    while (*s) {
        if (s[0] == '/' && s[1] == '/') {
            while (*s && *s != '\n')
                s++;
        } else if (s[0] == '/' && s[1] == '*') {
            const char *end = strstr(s + 2, "*/");
            s = end ? end + 2 : s + strlen(s);
            text_put(&out, " ", 1);
        } else if (strncmp(s, "\"\"\"", 3) == 0) {
            const char *end = strstr(s + 3, "\"\"\"");
            s = end ? end + 3 : s + strlen(s);
            text_put(&out, "\"\"", 2);
        } else if (*s == '"' || *s == '\'') {
            char quote = *s++;
            while (*s && *s != quote && *s != '\n') {
                if (*s == '\\' && s[1])
                    s++;
                s++;
            }
            if (*s == quote)
                s++;
            text_put(&out, &quote, 1);
            text_put(&out, &quote, 1);
        } else {
            text_put(&out, s++, 1);
        }
    }
    return out.data;
}

/* ---- tokens: words (names, keywords, numbers), emptied literals and single marks ------- */

typedef struct { const char *start; size_t len; } Token;

typedef struct { Token *tok; int count, cap; } Tokens;

static int is_word_char(char c) { return isalnum((unsigned char)c) || c == '_' || c == '$' || (unsigned char)c >= 0x80; }

static void tokenize(const char *s, Tokens *t)
{
    while (*s) {
        Token k;
        if (isspace((unsigned char)*s)) {
            s++;
            continue;
        }
        k.start = s;
        k.len = 1;
        if (is_word_char(*s)) {
            while (is_word_char(s[k.len]))
                k.len++;
        } else if ((*s == '"' || *s == '\'') && s[1] == *s) {
            k.len = 2;
        }
        if (t->count == t->cap) {
            t->cap = t->cap ? t->cap * 2 : 1024;
            t->tok = realloc(t->tok, t->cap * sizeof(Token));
            if (!t->tok)
                abort();
        }
        t->tok[t->count++] = k;
        s += k.len;
    }
}

static int is(const Tokens *t, int i, const char *word)
{
    return i >= 0 && i < t->count && t->tok[i].len == strlen(word) && memcmp(t->tok[i].start, word, t->tok[i].len) == 0;
}

static int is_name(const Tokens *t, int i)
{
    return i >= 0 && i < t->count && is_word_char(t->tok[i].start[0]) && !isdigit((unsigned char)t->tok[i].start[0]);
}

/* From an opening '{' or '(' to just after its match, counting both kinds of bracket. */
static int skip_brackets(const Tokens *t, int i)
{
    int depth = 0;
    for (; i < t->count; i++) {
        if (is(t, i, "{") || is(t, i, "("))
            depth++;
        else if ((is(t, i, "}") || is(t, i, ")")) && --depth == 0)
            return i + 1;
    }
    return t->count;
}

/* ---- fields ----------------------------------------------------------------------------- */

static const char *const modifiers[] = {
    "public", "private", "protected", "static", "final", "transient", "volatile", NULL
};

/* The type of a field: the source text of tokens [a, b), its white space run together. */
static void json_type(Text *out, const Tokens *t, int a, int b, int array_marks)
{
    Text type = { 0 };
    const char *c;
    int space = 0;
    for (c = t->tok[a].start; c < t->tok[b - 1].start + t->tok[b - 1].len; c++) {
        if (isspace((unsigned char)*c)) {
            space = 1;
            continue;
        }
        if (space && type.len > 0)
            text_put(&type, " ", 1);
        text_put(&type, c, 1);
        space = 0;
    }
    while (array_marks-- > 0)
        text_str(&type, "[]");
    json_string(out, type.data, type.len);
    free(type.data);
}

/* One member declaration of a class body, tokens [a, b) before its ';'. A field declaration
   ("modifiers Type name [= value], name [= value] ...") adds {"name": "type"} per name; a method
   declared without a body and anything else adds nothing. */
static void read_fields(const Tokens *t, int a, int b, Text *fields)
{
    int i, k, type_from, type_to = -1, declarator;
    for (;;) {
        for (k = 0; modifiers[k] && !is(t, a, modifiers[k]); k++)
            ;
        if (modifiers[k]) {
            a++;
        } else if (is(t, a, "@") && is_name(t, a + 1)) {
            a += 2;
            while (is(t, a, ".") && is_name(t, a + 1))
                a += 2;
            if (is(t, a, "("))
                a = skip_brackets(t, a);
        } else {
            break;
        }
    }
    for (i = a; i < b && !is(t, i, "="); i++)
        if (is(t, i, "("))
            return; /* a method without a body */
    type_from = a;
    declarator = a;
    while (declarator < b) {
        int angle = 0, end = declarator, name, marks = 0, in_value = 0;
        /* the declarator runs to the next ',' outside brackets (and outside <> in the type) */
        while (end < b) {
            if (is(t, end, "(") || is(t, end, "{") || is(t, end, "[")) {
                end = is(t, end, "[") ? end + 1 : skip_brackets(t, end);
                continue;
            }
            if (is(t, end, "="))
                in_value = 1;
            if (!in_value && is(t, end, "<"))
                angle++;
            if (!in_value && is(t, end, ">"))
                angle--;
            if (is(t, end, ",") && angle <= 0)
                break;
            end++;
        }
        name = declarator;
        while (name < end && !is(t, name, "="))
            name++;
        name--;
        while (is(t, name, "]") && is(t, name - 1, "[")) {
            name -= 2;
            marks++;
        }
        if (!is_name(t, name))
            return;
        if (type_to < 0) {
            type_to = name;
            if (type_to <= type_from)
                return; /* no type: not a field */
        } else if (name != declarator) {
            return;
        }
        if (fields->len > 0)
            text_str(fields, ", ");
        text_str(fields, "{");
        json_string(fields, t->tok[name].start, t->tok[name].len);
        text_str(fields, ": ");
        json_type(fields, t, type_from, type_to, marks);
        text_str(fields, "}");
        declarator = end + 1;
    }
}

/* The body of a class from its '{': returns the index after its '}'. Blocks of methods,
   constructors, initializers and nested types are passed over; a '{' inside a field's value
   (an array or an anonymous class) belongs to the value. */
static int read_class_body(const Tokens *t, int open, Text *fields)
{
    int i = open + 1, member = open + 1, has_value = 0;
    while (i < t->count && !is(t, i, "}")) {
        if (is(t, i, "{")) {
            i = skip_brackets(t, i);
            if (!has_value)
                member = i;
        } else if (is(t, i, "(")) {
            i = skip_brackets(t, i);
        } else if (is(t, i, ";")) {
            read_fields(t, member, i, fields);
            member = ++i;
            has_value = 0;
        } else {
            has_value |= is(t, i, "=");
            i++;
        }
    }
    return i + 1;
}

/* Adds one object per class that the file declares at its top level. */
static void read_java_file(const char *path, Text *out, int *classes)
{
    Text source = { 0 };
    Tokens t = { 0 };
    char chunk[4096], *clean;
    size_t n;
    int i, statement = 0;
    FILE *file = fopen(path, "rb");
    if (!file)
        return;
    text_put(&source, "", 0);
    while ((n = fread(chunk, 1, sizeof chunk, file)) > 0)
        text_put(&source, chunk, n);
    fclose(file);
    clean = clean_source(source.data);
    tokenize(clean, &t);
    for (i = 0; i < t.count;) {
        if (is(&t, i, ";")) {
            statement = ++i;
        } else if (is(&t, i, "{")) {
            int k, name = -1;
            for (k = statement; k < i; k++)
                if (is(&t, k, "class") && is_name(&t, k + 1))
                    name = k + 1;
            if (name >= 0) {
                Text fields = { 0 };
                text_put(&fields, "", 0);
                i = read_class_body(&t, i, &fields);
                text_str(out, *classes ? ",\n  {\"ClassName\": " : "\n  {\"ClassName\": ");
                json_string(out, t.tok[name].start, t.tok[name].len);
                text_str(out, ", \"Fields\": [");
                text_str(out, fields.data);
                text_str(out, "]}");
                free(fields.data);
                (*classes)++;
            } else {
                i = skip_brackets(&t, i);
            }
            statement = i;
        } else {
            i++;
        }
    }
    free(t.tok);
    free(clean);
    free(source.data);
}

/* ---- the folder ------------------------------------------------------------------------- */

static int compare_names(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

static char *join_path(const char *folder, const char *name)
{
    Text path = { 0 };
    size_t len = strlen(folder);
    text_str(&path, folder);
    if (len > 0 && folder[len - 1] != '/' && folder[len - 1] != '\\')
        text_str(&path, SEPARATOR);
    text_str(&path, name);
    return path.data;
}

/* The names of the .java files in a folder, sorted; returns how many. */
static int list_java_files(const char *folder, char ***names)
{
    int count = 0, cap = 0;
    *names = NULL;
#ifdef _WIN32
    {
        WIN32_FIND_DATAA entry;
        char *pattern = join_path(folder, "*.java");
        HANDLE find = FindFirstFileA(pattern, &entry);
        free(pattern);
        if (find != INVALID_HANDLE_VALUE) {
            do {
                const char *name = entry.cFileName;
#else
    {
        struct dirent *entry;
        DIR *dir = opendir(folder);
        if (dir) {
            while ((entry = readdir(dir)) != NULL) {
                const char *name = entry->d_name;
#endif
                size_t len = strlen(name);
                if (len > 5 && strcmp(name + len - 5, ".java") == 0) {
                    if (count == cap) {
                        cap = cap ? cap * 2 : 16;
                        *names = realloc(*names, cap * sizeof(char *));
                        if (!*names)
                            abort();
                    }
                    (*names)[count] = malloc(len + 1);
                    if (!(*names)[count])
                        abort();
                    memcpy((*names)[count++], name, len + 1);
                }
#ifdef _WIN32
            } while (FindNextFileA(find, &entry));
            FindClose(find);
        }
    }
#else
            }
            closedir(dir);
        }
    }
#endif
    qsort(*names, count, sizeof(char *), compare_names);
    return count;
}

/* arguments: the folder of Java sources, its package name, and the output file's name. */
EXPORT void CALLCONV runJavaReflectionScript(const char *directoryName, const char *scriptName,
                                             const char **arguments, int numberOfArguments)
{
    Text out = { 0 };
    char **names, *path;
    int count, i, classes = 0;
    FILE *file;
    (void)scriptName;
    if (directoryName == NULL || arguments == NULL || numberOfArguments < 3 || !arguments[0] || !arguments[2])
        return;
    count = list_java_files(arguments[0], &names);
    text_str(&out, "[");
    for (i = 0; i < count; i++) {
        path = join_path(arguments[0], names[i]);
        read_java_file(path, &out, &classes);
        free(path);
        free(names[i]);
    }
    free(names);
    text_str(&out, classes ? "\n]\n" : "]\n");
#ifdef _WIN32
    _mkdir(directoryName);
#else
    mkdir(directoryName, 0777);
#endif
    path = join_path(directoryName, arguments[2]);
    file = fopen(path, "wb");
    if (file) {
        fwrite(out.data, 1, out.len, file);
        fclose(file);
    }
    free(path);
    free(out.data);
}
