/*
 * Simile_Interface_CSharp: a small stand-in for the native script parser that
 * src/Importer/IXSImporter.cs loads by DllImport("Simile_Interface_CSharp").
 * The library it replaces is outside code that can't be had; this one is written from its
 * callers. It parses the .ixs script text that the program's writeData methods write (in the
 * order of Exporter/IXSExporter.2.cs) and hands each item back as one JSON record, in the shape
 * that IXSImporter's parse* methods read.
 *
 * Build here:         gcc -shared -fPIC -O2 -o libSimile_Interface_CSharp.so Simile_Interface_CSharp.c
 * Build for Windows:  cl /LD /O2 Simile_Interface_CSharp.c /Fe:Simile_Interface_CSharp.dll
 *                     (a 64-bit build for a 64-bit process), and put the DLL beside SimileWorkbench.exe.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

/* A bool that the C# side declares without MarshalAs is a 4-byte int here. */
typedef int BOOL32;

/* ---- growing text ---------------------------------------------------------------------- */

typedef struct { char *data; size_t len, cap; } Text;

static void text_put(Text *t, const char *s, size_t n)
{
    if (t->len + n + 1 > t->cap) {
        size_t cap = t->cap ? t->cap : 64;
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
    char esc[8];
    size_t i;
    text_put(t, "\"", 1);
    for (i = 0; i < n; i++) {
        unsigned char c = (unsigned char)s[i];
        if (c == '"' || c == '\\') {
            esc[0] = '\\';
            esc[1] = (char)c;
            text_put(t, esc, 2);
        } else if (c == '\n') {
            text_str(t, "\\n");
        } else if (c == '\r') {
            text_str(t, "\\r");
        } else if (c == '\t') {
            text_str(t, "\\t");
        } else if (c < 0x20) {
            sprintf(esc, "\\u%04x", c);
            text_str(t, esc);
        } else {
            text_put(t, s + i, 1);
        }
    }
    text_put(t, "\"", 1);
}

/* ---- the parsed records, one list per kind --------------------------------------------- */

enum { RULES, ENUMS, OBJECTS, TACTICS, TRANSITIONS, SEGMENTS, POINTS, INSTANCES, KINDS };

typedef struct { char **items; int count, cap; } Records;

static Records records[KINDS];

static void records_clear(void)
{
    int k, i;
    for (k = 0; k < KINDS; k++) {
        for (i = 0; i < records[k].count; i++)
            free(records[k].items[i]);
        free(records[k].items);
        records[k].items = NULL;
        records[k].count = records[k].cap = 0;
    }
}

/* Takes over the text of a finished record. */
static void records_add(int kind, Text *record)
{
    Records *r = &records[kind];
    if (r->count == r->cap) {
        r->cap = r->cap ? r->cap * 2 : 16;
        r->items = realloc(r->items, r->cap * sizeof(char *));
        if (!r->items)
            abort();
    }
    r->items[r->count++] = record->data;
    record->data = NULL;
    record->len = record->cap = 0;
}

static BOOL32 records_get(int kind, int index, char *buffer, int bufferSize)
{
    size_t len;
    if (index < 0 || index >= records[kind].count || buffer == NULL)
        return 0;
    len = strlen(records[kind].items[index]);
    if ((long)len + 1 > (long)bufferSize)
        return 0;
    memcpy(buffer, records[kind].items[index], len + 1);
    return 1;
}

/* ---- tokens: words, quoted strings and the four brackets, each with its line ---------- */

typedef struct { const char *start; size_t len; int quoted, line; } Token;

typedef struct { Token *tok; int count, cap, pos; } Parser;

static int tokenize(const char *s, Parser *p)
{
    int line = 0;
    if ((unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF)
        s += 3;
    while (*s) {
        Token t;
        if (*s == '\n') {
            line++;
            s++;
            continue;
        }
        if (isspace((unsigned char)*s)) {
            s++;
            continue;
        }
        t.start = s;
        t.len = 1;
        t.quoted = 0;
        t.line = line;
        if (*s == '"') {
            const char *end = strchr(s + 1, '"');
            const char *c;
            if (!end)
                return 0; /* a string left open */
            for (c = s; c < end; c++)
                if (*c == '\n')
                    line++;
            t.len = (size_t)(end + 1 - s);
            t.quoted = 1;
        } else if (!strchr("(){}", *s)) {
            const char *c = s;
            while (*c && !isspace((unsigned char)*c) && !strchr("(){}\"", *c))
                c++;
            t.len = (size_t)(c - s);
        }
        if (p->count == p->cap) {
            p->cap = p->cap ? p->cap * 2 : 256;
            p->tok = realloc(p->tok, p->cap * sizeof(Token));
            if (!p->tok)
                abort();
        }
        p->tok[p->count++] = t;
        s += t.len;
    }
    return 1;
}

static int is(const Parser *p, int i, const char *word)
{
    return i < p->count && !p->tok[i].quoted && p->tok[i].len == strlen(word)
        && memcmp(p->tok[i].start, word, p->tok[i].len) == 0;
}

static int is_bracket(const Parser *p, int i)
{
    return is(p, i, "(") || is(p, i, ")") || is(p, i, "{") || is(p, i, "}");
}

/* Writes tokens [a, b) as one JSON string, joined by single spaces; with unquote, a lone quoted
   token gives the text inside its quotes. */
static void json_tokens(Text *out, const Parser *p, int a, int b, int unquote)
{
    Text joined = { 0 };
    int i;
    if (unquote && b - a == 1 && p->tok[a].quoted) {
        json_string(out, p->tok[a].start + 1, p->tok[a].len - 2);
        return;
    }
    for (i = a; i < b; i++) {
        if (i > a)
            text_put(&joined, " ", 1);
        text_put(&joined, p->tok[i].start, p->tok[i].len);
    }
    json_string(out, joined.data ? joined.data : "", joined.len);
    free(joined.data);
}

/* The index of the first bracket token from i on, or -1 at the end. */
static int next_bracket(const Parser *p, int i)
{
    for (; i < p->count; i++)
        if (is_bracket(p, i))
            return i;
    return -1;
}

/* The end (exclusive) of a value that starts at token from: it runs up to the next "key =". */
static int value_end(const Parser *p, int from, int b)
{
    while (from < b && !(from + 1 < b && is(p, from + 1, "=")))
        from++;
    return from;
}

/* "key = value key = value ..." in tokens [a, b). Each pair is written as one {"key": "value"}
   object (as_objects) or as a "key": "value" member. */
static int parse_pairs(const Parser *p, int a, int b, int unquote, int as_objects, Text *out)
{
    int i = a, first = 1;
    while (i < b) {
        int key = i, from = i + 2, to = value_end(p, i + 2, b);
        if (p->tok[key].quoted || i + 1 >= b || !is(p, i + 1, "=") || to <= from)
            return 0;
        if (!first)
            text_str(out, ", ");
        if (as_objects)
            text_str(out, "{");
        json_string(out, p->tok[key].start, p->tok[key].len);
        text_str(out, ": ");
        json_tokens(out, p, from, to, unquote);
        if (as_objects)
            text_str(out, "}");
        first = 0;
        i = to;
    }
    return 1;
}

/* The value of "key = value" in tokens [a, b), as a range; 0 when the key is not there. */
static int find_pair(const Parser *p, int a, int b, const char *key, int *from, int *to)
{
    int i;
    for (i = a; i < b; i = *to) {
        *from = i + 2;
        *to = value_end(p, *from, b);
        if (*to <= *from)
            return 0;
        if (is(p, i, key) && is(p, i + 1, "="))
            return 1;
    }
    return 0;
}

/* A block of lines between '{' and '}': returns the index of its '}', or -1 when it is left
   open or holds another block. */
static int block_end(const Parser *p, int open)
{
    int close = open + 1;
    if (!is(p, open, "{"))
        return -1;
    while (close < p->count && !is(p, close, "{") && !is(p, close, "}"))
        close++;
    return is(p, close, "}") ? close : -1;
}

/* The block after a block's name, from p->pos: sets *open to its '{' and returns its '}', or -1. */
static int named_block(const Parser *p, int *open)
{
    *open = p->pos;
    while (*open < p->count && !is_bracket(p, *open))
        (*open)++;
    return block_end(p, *open);
}

/* The end (exclusive) of the line that starts at token i, within [i, b). */
static int line_end(const Parser *p, int i, int b)
{
    int line = p->tok[i].line;
    while (i < b && p->tok[i].line == line)
        i++;
    return i;
}

/* ---- the blocks ------------------------------------------------------------------------- */

/* CreateObjects { Type( Id = name key = value ... ) ... }; a lone quoted value loses its quotes. */
static int parse_instances(Parser *p)
{
    int close = block_end(p, p->pos), i;
    if (close < 0)
        return 0;
    for (i = p->pos + 1; i < close;) {
        int end = line_end(p, i, close), open = i, shut;
        Text record = { 0 };
        while (open < end && !is(p, open, "("))
            open++;
        shut = end - 1;
        if (open == i || open >= end || !is(p, shut, ")") || next_bracket(p, open + 1) != shut)
            return 0;
        text_str(&record, "{\"Name\": ");
        json_tokens(&record, p, i, open, 0);
        text_str(&record, ", \"Values\": [");
        if (!parse_pairs(p, open + 1, shut, 1, 1, &record)) {
            free(record.data);
            return 0;
        }
        text_str(&record, "]}");
        records_add(INSTANCES, &record);
        i = end;
    }
    p->pos = close + 1;
    return 1;
}

/* Point3DInfo Point3D { PointName n  x_location_name x ... } and the segment block alike:
   each line is a key and the rest of the line its value, "" when the line holds the key alone. */
static int parse_named_lines(Parser *p, int kind, const char *const *keys, const char *const *names)
{
    int open, close = named_block(p, &open), i, k, first = 1;
    Text record = { 0 };
    if (close < 0)
        return 0;
    text_str(&record, "{");
    for (i = open + 1; i < close;) {
        int end = line_end(p, i, close);
        for (k = 0; keys[k] && !is(p, i, keys[k]); k++)
            ;
        if (!keys[k]) {
            free(record.data);
            return 0;
        }
        if (!first)
            text_str(&record, ", ");
        json_string(&record, names[k], strlen(names[k]));
        text_str(&record, ": ");
        json_tokens(&record, p, i + 1, end, 0);
        first = 0;
        i = end;
    }
    text_str(&record, "}");
    records_add(kind, &record);
    p->pos = close + 1;
    return 1;
}

/* Enum Name { Member ... } */
static int parse_enum(Parser *p)
{
    int open, close = named_block(p, &open), i;
    Text record = { 0 };
    if (close < 0 || open == p->pos)
        return 0;
    text_str(&record, "{\"ObjectName\": ");
    json_tokens(&record, p, p->pos, open, 0);
    text_str(&record, ", \"Values\": [");
    for (i = open + 1; i < close;) {
        int end = line_end(p, i, close);
        if (i > open + 1)
            text_str(&record, ", ");
        json_tokens(&record, p, i, end, 0);
        i = end;
    }
    text_str(&record, "]}");
    records_add(ENUMS, &record);
    p->pos = close + 1;
    return 1;
}

/* Object Name { Type member ... } is a class; an Object block of name = "value" statements
   (a nested concept's object) is no definition and gives no record. */
static int parse_object(Parser *p)
{
    int open, close = named_block(p, &open), i, statements;
    Text record = { 0 };
    if (close < 0 || open == p->pos)
        return 0;
    statements = open + 2 < close && is(p, open + 2, "=");
    text_str(&record, "{\"ObjectName\": ");
    json_tokens(&record, p, p->pos, open, 0);
    text_str(&record, ", \"Values\": [");
    for (i = open + 1; i < close;) {
        int end = line_end(p, i, close);
        if (statements) {
            Text ignored = { 0 };
            int ok = parse_pairs(p, i, end, 1, 0, &ignored);
            free(ignored.data);
            if (!ok) {
                free(record.data);
                return 0;
            }
        } else {
            if (end - i < 2) {
                free(record.data);
                return 0;
            }
            if (i > open + 1)
                text_str(&record, ", ");
            text_str(&record, "{");
            json_tokens(&record, p, end - 1, end, 0);
            text_str(&record, ": ");
            json_tokens(&record, p, i, end - 1, 0);
            text_str(&record, "}");
        }
        i = end;
    }
    text_str(&record, "]}");
    if (statements)
        free(record.data);
    else
        records_add(OBJECTS, &record);
    p->pos = close + 1;
    return 1;
}

static const char *const argument_operators[] = {
    "<", ">", "<=", ">=", "==", "!=", "str-equal", "str-notequal", "&&", "||", NULL
};

static int is_argument_operator(const Parser *p, int i)
{
    int k;
    for (k = 0; argument_operators[k]; k++)
        if (is(p, i, argument_operators[k]))
            return 1;
    return 0;
}

/* The conditions of "if( left op right && left op right ... )", with p->pos after "if(". */
static int parse_conditions(Parser *p, Text *values)
{
    for (;;) {
        int left = p->pos, op, right;
        while (p->pos < p->count && !is_argument_operator(p, p->pos) && !is_bracket(p, p->pos))
            p->pos++;
        if (p->pos == left || !is_argument_operator(p, p->pos))
            return 0;
        op = p->pos++;
        right = p->pos;
        while (p->pos < p->count && !is(p, p->pos, "&&") && !is(p, p->pos, "||") && !is_bracket(p, p->pos))
            p->pos++;
        if (p->pos == right || !(is(p, p->pos, ")") || is(p, p->pos, "&&") || is(p, p->pos, "||")))
            return 0;
        if (values->len > 1)
            text_str(values, ", ");
        text_str(values, "{\"leftHandArgument\": ");
        json_tokens(values, p, left, op, 0);
        text_str(values, ", \"argumentOperator\": ");
        if (is(p, op, "str-equal"))
            text_str(values, "\"= str-compare\"");
        else if (is(p, op, "str-notequal"))
            text_str(values, "\"!= str-compare\"");
        else
            json_tokens(values, p, op, op + 1, 0);
        text_str(values, ", \"rightHandArgument\": ");
        json_tokens(values, p, right, p->pos, 0);
        text_str(values, ", \"conditionalOperator\": ");
        if (is(p, p->pos, ")"))
            text_str(values, "\"None\"");
        else
            json_tokens(values, p, p->pos, p->pos + 1, 0);
        text_str(values, "}");
        if (is(p, p->pos++, ")"))
            return 1;
    }
}

/* The commands of "{ Name( ... ) ... }" after the if clause; the first Output( "text" ) gives
   the output. */
static int parse_commands(Parser *p, Text *output)
{
    if (!is(p, p->pos++, "{"))
        return 0;
    while (!is(p, p->pos, "}")) {
        int name = p->pos, open, depth = 1;
        while (p->pos < p->count && !is_bracket(p, p->pos))
            p->pos++;
        if (p->pos == name || !is(p, p->pos, "("))
            return 0;
        open = p->pos++;
        while (p->pos < p->count && depth > 0) {
            if (is(p, p->pos, "{") || is(p, p->pos, "}"))
                return 0;
            depth += is(p, p->pos, "(") - is(p, p->pos, ")");
            p->pos++;
        }
        if (depth > 0)
            return 0;
        if (open == name + 1 && is(p, name, "Output") && p->pos - open == 3 && p->tok[open + 1].quoted
            && output->len == 0)
            json_tokens(output, p, open + 1, open + 2, 1);
    }
    p->pos++;
    return 1;
}

/* Rule "name" { Concept( KeyName = ... Transition = ... Default = ... ) if( ... ) { ... } } */
static int parse_rule(Parser *p)
{
    static const char *const keys[] = { "KeyName", "Transition", "Default" };
    static const char *const names[] = { "conceptName", "Transition", "Default" };
    int concept = -1, concept_end = -1, has_if = 0, k, ok = 1;
    Text values = { 0 }, output = { 0 }, record = { 0 };
    if (p->pos >= p->count || !p->tok[p->pos].quoted || !is(p, p->pos + 1, "{"))
        return 0;
    p->pos += 2;
    text_str(&values, "[");
    while (ok && !is(p, p->pos, "}")) {
        if (is(p, p->pos, "Concept") && is(p, p->pos + 1, "(")) {
            concept = p->pos + 2;
            concept_end = next_bracket(p, concept);
            ok = concept_end > 0 && is(p, concept_end, ")");
            if (ok) {
                Text checked = { 0 };
                ok = parse_pairs(p, concept, concept_end, 1, 0, &checked);
                free(checked.data);
                p->pos = concept_end + 1;
            }
        } else if (is(p, p->pos, "if") && is(p, p->pos + 1, "(") && !has_if) {
            p->pos += 2;
            ok = parse_conditions(p, &values) && parse_commands(p, &output);
            has_if = 1;
        } else {
            ok = 0;
        }
    }
    if (!ok || !has_if || p->pos >= p->count) {
        free(values.data);
        free(output.data);
        return 0;
    }
    p->pos++;
    text_str(&values, "]");
    text_str(&record, "{");
    for (k = 0; k < 3 && concept >= 0; k++) {
        int from, to;
        if (find_pair(p, concept, concept_end, keys[k], &from, &to)) {
            json_string(&record, names[k], strlen(names[k]));
            text_str(&record, ": ");
            json_tokens(&record, p, from, to, 1);
            text_str(&record, ", ");
        }
    }
    if (output.len > 0) {
        text_str(&record, "\"output\": ");
        text_str(&record, output.data);
        text_str(&record, ", ");
    }
    text_str(&record, "\"Values\": ");
    text_str(&record, values.data);
    text_str(&record, "}");
    records_add(RULES, &record);
    free(values.data);
    free(output.data);
    return 1;
}

/* Tactic ( KeyName = "..." Message = "..." Type = Hint ... ) and
   StateTransition( Parent = "..." FromState = "..." ToState = "..." TransTac = "..." ) */
static int parse_attribute_line(Parser *p, int kind)
{
    int open = p->pos, close, to, key_from = -1, key_to = -1, i, first = 1;
    Text record = { 0 };
    if (!is(p, open, "("))
        return 0;
    close = next_bracket(p, open + 1);
    if (close < 0 || !is(p, close, ")"))
        return 0;
    if (kind == TACTICS) {
        if (!find_pair(p, open + 1, close, "KeyName", &key_from, &key_to))
            return 0;
        text_str(&record, "{\"ObjectName\": ");
        json_tokens(&record, p, key_from, key_to, 1);
        text_str(&record, ", \"Values\": [");
    } else {
        text_str(&record, "{\"Values\": [");
    }
    /* every pair but the tactic's KeyName, as one single-key object each */
    for (i = open + 1; i < close; i = to) {
        Text pair = { 0 };
        to = value_end(p, i + 2, close);
        if (!parse_pairs(p, i, to, 1, 1, &pair)) {
            free(pair.data);
            free(record.data);
            return 0;
        }
        if (i + 2 != key_from) {
            if (!first)
                text_str(&record, ", ");
            text_str(&record, pair.data);
            first = 0;
        }
        free(pair.data);
    }
    text_str(&record, "]}");
    records_add(kind, &record);
    p->pos = close + 1;
    return 1;
}

static const char *const point_keys[] = { "PointName", "x_location_name", "y_location_name", "z_location_name", NULL };
static const char *const point_names[] = { "Name", "X Location", "Y Location", "Z Location" };
static const char *const segment_keys[] = {
    "SegmentName", "x_start_name", "x_end_name", "y_start_name", "y_end_name", "z_start_name", "z_end_name", NULL
};
static const char *const segment_names[] = {
    "Name", "X Start Name", "X End Name", "Y Start Name", "Y End Name", "Z Start Name", "Z End Name"
};

static int parse_script(const char *text)
{
    Parser p = { 0 };
    int ok;
    records_clear();
    if (text == NULL)
        return 0;
    ok = tokenize(text, &p);
    while (ok && p.pos < p.count) {
        int keyword = p.pos++;
        if (is(&p, keyword, "CreateObjects"))
            ok = parse_instances(&p);
        else if (is(&p, keyword, "Point3DInfo"))
            ok = parse_named_lines(&p, POINTS, point_keys, point_names);
        else if (is(&p, keyword, "LineSegment3DInfo"))
            ok = parse_named_lines(&p, SEGMENTS, segment_keys, segment_names);
        else if (is(&p, keyword, "Enum"))
            ok = parse_enum(&p);
        else if (is(&p, keyword, "Object"))
            ok = parse_object(&p);
        else if (is(&p, keyword, "Rule"))
            ok = parse_rule(&p);
        else if (is(&p, keyword, "Tactic"))
            ok = parse_attribute_line(&p, TACTICS);
        else if (is(&p, keyword, "StateTransition") || is(&p, keyword, "State_Transition"))
            ok = parse_attribute_line(&p, TRANSITIONS);
        else
            ok = 0;
    }
    free(p.tok);
    if (!ok)
        records_clear();
    return ok;
}

/* ---- the exported calls ----------------------------------------------------------------- */

EXPORT BOOL32 parseIXSFileFromString(const char *ixsStream)
{
    return parse_script(ixsStream);
}

EXPORT BOOL32 parseIXSFile(const char *fileName)
{
    Text text = { 0 };
    char chunk[4096];
    size_t n;
    int ok;
    FILE *file = fileName ? fopen(fileName, "rb") : NULL;
    if (!file) {
        records_clear();
        return 0;
    }
    text_put(&text, "", 0);
    while ((n = fread(chunk, 1, sizeof chunk, file)) > 0)
        text_put(&text, chunk, n);
    fclose(file);
    ok = strlen(text.data) == text.len && parse_script(text.data);
    if (!ok)
        records_clear();
    free(text.data);
    return ok;
}

/* The count calls are declared without a calling convention on the C# side; with no
   arguments, cdecl and stdcall calls are the same. */
EXPORT int getRuleCount(void) { return records[RULES].count; }
EXPORT int getEnumCount(void) { return records[ENUMS].count; }
EXPORT int getObjectCount(void) { return records[OBJECTS].count; }
EXPORT int getTacticCount(void) { return records[TACTICS].count; }
EXPORT int getTransitionCount(void) { return records[TRANSITIONS].count; }
EXPORT int getLineSegment3DCount(void) { return records[SEGMENTS].count; }
EXPORT int getPoint3DCount(void) { return records[POINTS].count; }
EXPORT int getObjectInstanceCount(void) { return records[INSTANCES].count; }

EXPORT BOOL32 getImportedRule(int i, char *buffer, int size) { return records_get(RULES, i, buffer, size); }
EXPORT BOOL32 getImportedEnum(int i, char *buffer, int size) { return records_get(ENUMS, i, buffer, size); }
EXPORT BOOL32 getImportedObject(int i, char *buffer, int size) { return records_get(OBJECTS, i, buffer, size); }
EXPORT BOOL32 getImportedTactic(int i, char *buffer, int size) { return records_get(TACTICS, i, buffer, size); }
EXPORT BOOL32 getImportedTransition(int i, char *buffer, int size) { return records_get(TRANSITIONS, i, buffer, size); }
EXPORT BOOL32 getImportedLineSegmentInfo(int i, char *buffer, int size) { return records_get(SEGMENTS, i, buffer, size); }
EXPORT BOOL32 getImportedClipsPointInfo(int i, char *buffer, int size) { return records_get(POINTS, i, buffer, size); }
EXPORT BOOL32 getImportedObjectInstance(int i, char *buffer, int size) { return records_get(INSTANCES, i, buffer, size); }
