// Stand-in for the ApplicationServices / CoreGraphics functions AXAPI.cs imports: one pretend application with one focused text area.
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

// CF objects as the managed stand-ins (CFString, NSValue, NSArray, NSNumber) read and write them:
// kind, reference count, count (string: UTF-16 units, array: items, AXValue: its type), number, data (payload).
typedef struct Obj { int32_t kind, refs; int64_t count; double number; void *data; } Obj;
enum { STRING = 1, NUMBER, ARRAY, VALUE, ELEMENT, EVENT };
typedef struct { int64_t location, length; } CFRange;
typedef struct { double x, y, width, height; } CGRect;
typedef struct { Obj head; int down; uint64_t flags; Obj *chars; } Event;

enum { Success = 0, IllegalArgument = -25201, InvalidElement = -25202, Unsupported = -25205, NoValue = -25212 };
enum { CharWidth = 8, LineHeight = 16, AreaX = 20, AreaY = 100 };

static Obj systemWide = { ELEMENT, -1, 0 }, textArea = { ELEMENT, -1, 1 };
static uint16_t *text;
static int64_t length, capacity;
static CFRange selection;
static int readable = 1;

static Obj *create(int kind, int64_t count, size_t bytes)
{
	Obj *o = calloc(1, sizeof(Obj) + bytes);
	o->kind = kind; o->refs = 1; o->count = count; o->data = o + 1;
	return o;
}

static Obj *string(const uint16_t *chars, int64_t n)
{
	Obj *o = create(STRING, n, n * 2);
	memcpy(o->data, chars, n * 2);
	return o;
}

// AXValue types: 3 CGRect, 4 CFRange.
static size_t valueSize(int type) { return type == 3 ? sizeof(CGRect) : type == 4 ? sizeof(CFRange) : 0; }

static Obj *value(int type, const void *bytes)
{
	size_t size = valueSize(type);
	if (!size) return NULL;
	Obj *o = create(VALUE, type, size);
	memcpy(o->data, bytes, size);
	return o;
}

static int is(const Obj *attribute, const char *name)
{
	if (!attribute || attribute->kind != STRING || attribute->count != (int64_t)strlen(name)) return 0;
	for (int64_t i = 0; i < attribute->count; i++)
		if (((uint16_t *)attribute->data)[i] != (uint16_t)name[i]) return 0;
	return 1;
}

static Obj *ascii(const char *s)
{
	uint16_t chars[32];
	int64_t n = 0;
	for (; s[n]; n++) chars[n] = (uint16_t)s[n];
	return string(chars, n);
}

static void clamp(CFRange *r)
{
	if (r->location < 0) r->location = 0;
	if (r->location > length) r->location = length;
	if (r->length < 0 || r->location + r->length > length) r->length = length - r->location;
}

// Replaces the selected text with chars; the caret ends after them.
static void replaceSelection(const uint16_t *chars, int64_t n)
{
	clamp(&selection);
	int64_t newLength = length - selection.length + n;
	if (newLength > capacity) { capacity = newLength * 2 + 16; text = realloc(text, capacity * 2); }
	memmove(text + selection.location + n, text + selection.location + selection.length, (length - selection.location - selection.length) * 2);
	memcpy(text + selection.location, chars, n * 2);
	length = newLength;
	selection.location += n; selection.length = 0;
}

// Managed strings arrive as the marshaller passes them (UTF-8); decoded to UTF-16, at most max units.
static int64_t decode(const unsigned char *s, uint16_t *out, int64_t max)
{
	int64_t n = 0;
	while (*s && n < max) {
		uint32_t c = *s++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		c &= more ? 0x3F >> more : 0x7F;
		while (more-- && (*s & 0xC0) == 0x80) c = (c << 6) | (*s++ & 0x3F);
		if (c >= 0x10000 && n + 1 < max) { c -= 0x10000; out[n++] = 0xD800 | (c >> 10); c = 0xDC00 | (c & 0x3FF); }
		out[n++] = (uint16_t)c;
	}
	return n;
}

int AXIsProcessTrustedWithOptions(void *options) { return 1; }
Obj *AXUIElementCreateSystemWide(void) { return &systemWide; }

intptr_t AXUIElementCopyAttributeValue(Obj *element, Obj *attribute, Obj **result)
{
	*result = NULL;
	if (!element || element->kind != ELEMENT) return InvalidElement;
	if (element == &systemWide && is(attribute, "AXFocusedUIElement")) *result = &textArea;
	else if (is(attribute, "AXRole")) *result = ascii(element == &textArea ? "AXTextArea" : "AXSystemWide");
	else if (element != &textArea) return Unsupported;
	else if (!readable && (is(attribute, "AXValue") || is(attribute, "AXSelectedText") || is(attribute, "AXSelectedTextRange"))) return NoValue;
	else if (is(attribute, "AXValue")) *result = string(text, length);
	else if (is(attribute, "AXSelectedText")) { clamp(&selection); *result = string(text + selection.location, selection.length); }
	else if (is(attribute, "AXSelectedTextRange")) *result = value(4, &selection);
	else return Unsupported;
	return Success;
}

intptr_t AXUIElementSetAttributeValue(Obj *element, Obj *attribute, Obj *v)
{
	if (element != &textArea) return element && element->kind == ELEMENT ? Unsupported : InvalidElement;
	if (!readable) return Unsupported;
	if (is(attribute, "AXSelectedTextRange") && v && v->kind == VALUE && v->count == 4) { selection = *(CFRange *)v->data; clamp(&selection); }
	else if (!v || v->kind != STRING) return IllegalArgument;
	else if (is(attribute, "AXSelectedText")) replaceSelection(v->data, v->count);
	else if (is(attribute, "AXValue")) { selection.location = 0; selection.length = length; replaceSelection(v->data, v->count); }
	else return Unsupported;
	return Success;
}

Obj *AXValueCreate(int type, const void *bytes) { return value(type, bytes); }

intptr_t AXValueGetValue(Obj *v, int type, void *bytes)
{
	if (!v || v->kind != VALUE || v->count != type) return 0;
	memcpy(bytes, v->data, valueSize(type));
	return 1;
}

// AXBoundsForRange: fixed-width characters, lines of the text area from its top-left corner (screen coordinates, y down).
intptr_t AXUIElementCopyParameterizedAttributeValue(Obj *element, Obj *attribute, Obj *parameter, Obj **result)
{
	*result = NULL;
	if (element != &textArea) return InvalidElement;
	if (!readable) return NoValue;
	if (!is(attribute, "AXBoundsForRange") || !parameter || parameter->kind != VALUE || parameter->count != 4) return Unsupported;
	CFRange r = *(CFRange *)parameter->data;
	clamp(&r);
	int64_t line = 0, column = 0;
	for (int64_t i = 0; i < r.location; i++) { column++; if (text[i] == '\n') { line++; column = 0; } }
	CGRect bounds = { AreaX + column * CharWidth, AreaY + line * LineHeight, r.length * CharWidth, LineHeight };
	*result = value(3, &bounds);
	return Success;
}

void CFRelease(Obj *o)
{
	if (!o || o->refs < 0 || --o->refs > 0) return;
	if (o->kind == EVENT) CFRelease(((Event *)o)->chars);
	free(o);
}

Obj *CGEventCreateKeyboardEvent(Obj *src, uint16_t key, int down)
{
	Event *e = calloc(1, sizeof(Event));
	e->head.kind = EVENT; e->head.refs = 1; e->head.count = key; e->down = down;
	return &e->head;
}

void CGEventKeyboardSetUnicodeString(Event *e, int n, const char *chars)
{
	if (!e || e->head.kind != EVENT || n < 0) return;
	uint16_t *units = malloc((n + 1) * 2);
	CFRelease(e->chars);
	e->chars = string(units, decode((const unsigned char *)chars, units, n));
	free(units);
}

void CGEventKeyboardGetUnicodeString(Event *e, long max, long *actual, uint16_t *chars)
{
	*actual = e && e->head.kind == EVENT && e->chars ? (e->chars->count < max ? e->chars->count : max) : 0;
	if (*actual) memcpy(chars, e->chars->data, *actual * 2);
}

int64_t CGEventGetIntegerValueField(Event *e, int field) { return e && e->head.kind == EVENT && field == 9 ? e->head.count : 0; }
uint64_t CGEventGetFlags(Event *e) { return e && e->head.kind == EVENT ? e->flags : 0; }
void CGEventSetFlags(Event *e, uint64_t flags) { if (e && e->head.kind == EVENT) e->flags = flags; }

// Characters that type text: not control characters nor the function keys' private-use ones.
static int typed(uint16_t c) { return c >= ' ' && c != 0x7F && (c < 0xF700 || c > 0xF8FF); }

// A posted key down is typed into the text area: Delete (51) removes the selection or the character before the caret, Return a line break.
void CGEventPost(int tap, Event *e)
{
	static const uint16_t lineBreak = '\n';
	if (!e || e->head.kind != EVENT || !e->down) return;
	clamp(&selection);
	if (e->head.count == 51) {
		if (!selection.length && selection.location) { selection.location--; selection.length = 1; }
		replaceSelection(NULL, 0);
	}
	else if (e->head.count == 36 || e->head.count == 76) replaceSelection(&lineBreak, 1);
	else if (e->chars && e->chars->count && typed(((uint16_t *)e->chars->data)[0])) replaceSelection(e->chars->data, e->chars->count);
}


// The host's side: the text area's text, and the switch that makes its text unreadable.
const uint16_t *AXStandInText(int64_t *n) { *n = length; return text; }
void AXStandInSetReadable(int on) { readable = on; }
