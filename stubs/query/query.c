/*
 * query.dll の代替（スタンドイン）: Windows の IFilter ホスト query.dll はこのマシンにないため、
 * LoadIFilter だけを持つ小さな共有ライブラリ libquery.so として置き換える。
 * どのファイルも UTF-8 のテキストとして読み、その内容を 1 つのテキストチャンクとして
 * IFilter（COM の vtable 形式）で返す。Mono は DllImport("query.dll") を libquery.so に解決する。
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_FAIL ((HRESULT)0x80004005)
#define HRESULT_FILE_NOT_FOUND ((HRESULT)0x80070002)
#define FILTER_E_END_OF_CHUNKS ((HRESULT)0x80041700)
#define FILTER_E_NO_MORE_TEXT ((HRESULT)0x80041701)
#define FILTER_E_NO_VALUES ((HRESULT)0x80041706)
#define FILTER_E_NO_TEXT ((HRESULT)0x80041705)
#define FILTER_S_LAST_TEXT ((HRESULT)0x00041709)

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint32_t ulKind; void *propidOrLpwstr; } PROPSPEC;
typedef struct { GUID guidPropSet; PROPSPEC psProperty; } FULLPROPSPEC;
typedef struct {
    uint32_t idChunk, breakType, flags, locale;
    FULLPROPSPEC attribute;
    uint32_t idChunkSource, cwcStartSource, cwcLenSource;
} STAT_CHUNK;

static const GUID IID_IUnknown = {0x00000000, 0x0000, 0x0000, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IFilter = {0x89BCB740, 0x6119, 0x101A, {0xBC, 0xB7, 0x00, 0xDD, 0x01, 0x06, 0x55, 0xAF}};
/* PSGUID_STORAGE / PID_STG_CONTENTS: 本文を表す属性 */
static const GUID PSGUID_STORAGE = {0xB725F130, 0x47EF, 0x101A, {0xA5, 0xF1, 0x02, 0x60, 0x8C, 0x9E, 0xEB, 0xAC}};

typedef struct TextFilter TextFilter;
typedef struct {
    HRESULT (*QueryInterface)(TextFilter *, const GUID *, void **);
    uint32_t (*AddRef)(TextFilter *);
    uint32_t (*Release)(TextFilter *);
    HRESULT (*Init)(TextFilter *, uint32_t, uint32_t, const FULLPROPSPEC *, uint32_t *);
    HRESULT (*GetChunk)(TextFilter *, STAT_CHUNK *);
    HRESULT (*GetText)(TextFilter *, uint32_t *, WCHAR *);
    HRESULT (*GetValue)(TextFilter *, void **);
    HRESULT (*BindRegion)(TextFilter *, void *, const GUID *, void **);
} IFilterVtbl;

struct TextFilter {
    const IFilterVtbl *vtbl;
    uint32_t refs;
    WCHAR *text;
    size_t length, position;
    int chunk; /* 0: 未取得, 1: テキストチャンク中, 2: チャンク終了 */
};

static HRESULT QueryInterface(TextFilter *self, const GUID *iid, void **out)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) && memcmp(iid, &IID_IFilter, sizeof(GUID))) {
        *out = NULL;
        return E_NOINTERFACE;
    }
    self->refs++;
    *out = self;
    return S_OK;
}

static uint32_t AddRef(TextFilter *self) { return ++self->refs; }

static uint32_t Release(TextFilter *self)
{
    uint32_t refs = --self->refs;
    if (refs == 0) {
        free(self->text);
        free(self);
    }
    return refs;
}

static HRESULT Init(TextFilter *self, uint32_t grfFlags, uint32_t cAttributes, const FULLPROPSPEC *aAttributes, uint32_t *pFlags)
{
    *pFlags = 0;
    self->chunk = 0;
    self->position = 0;
    return S_OK;
}

static HRESULT GetChunk(TextFilter *self, STAT_CHUNK *stat)
{
    if (self->chunk != 0) {
        self->chunk = 2;
        return FILTER_E_END_OF_CHUNKS;
    }
    self->chunk = 1;
    memset(stat, 0, sizeof(*stat));
    stat->idChunk = 1;
    stat->flags = 1; /* CHUNK_TEXT */
    stat->locale = 0x0411;
    stat->attribute.guidPropSet = PSGUID_STORAGE;
    stat->attribute.psProperty.ulKind = 1; /* PRSPEC_PROPID */
    stat->attribute.psProperty.propidOrLpwstr = (void *)19; /* PID_STG_CONTENTS */
    stat->idChunkSource = 1;
    return S_OK;
}

static HRESULT GetText(TextFilter *self, uint32_t *pcwcBuffer, WCHAR *awcBuffer)
{
    if (self->chunk != 1)
        return FILTER_E_NO_TEXT;
    if (self->position >= self->length)
        return FILTER_E_NO_MORE_TEXT;
    size_t count = self->length - self->position;
    if (count > *pcwcBuffer)
        count = *pcwcBuffer;
    memcpy(awcBuffer, self->text + self->position, count * sizeof(WCHAR));
    self->position += count;
    *pcwcBuffer = (uint32_t)count;
    return self->position >= self->length ? FILTER_S_LAST_TEXT : S_OK;
}

static HRESULT GetValue(TextFilter *self, void **propValue) { return FILTER_E_NO_VALUES; }

static HRESULT BindRegion(TextFilter *self, void *origPos, const GUID *riid, void **ppunk) { return E_NOTIMPL; }

static const IFilterVtbl TextFilterVtbl = {QueryInterface, AddRef, Release, Init, GetChunk, GetText, GetValue, BindRegion};

/* iconv で文字コードを変換する。戻り値は malloc した領域（失敗時は NULL） */
static char *Convert(const char *to, const char *from, const char *in, size_t inLength, size_t *outLength)
{
    iconv_t cd = iconv_open(to, from);
    if (cd == (iconv_t)-1)
        return NULL;
    size_t capacity = inLength * 4 + 4, left = capacity;
    char *out = malloc(capacity), *p = out, *src = (char *)in;
    size_t result = iconv(cd, &src, &inLength, &p, &left);
    iconv_close(cd);
    if (result == (size_t)-1) {
        free(out);
        return NULL;
    }
    *outLength = capacity - left;
    memset(p, 0, left < 4 ? left : 4);
    return out;
}

HRESULT LoadIFilter(const WCHAR *pwcsPath, void *pUnkOuter, void **ppIUnk)
{
    size_t pathLength = 0, size;
    while (pwcsPath[pathLength])
        pathLength++;
    char *path = Convert("UTF-8", "UTF-16LE", (const char *)pwcsPath, pathLength * sizeof(WCHAR), &size);
    FILE *file = path ? fopen(path, "rb") : NULL;
    free(path);
    if (!file)
        return HRESULT_FILE_NOT_FOUND;
    fseek(file, 0, SEEK_END);
    long fileSize = ftell(file);
    fseek(file, 0, SEEK_SET);
    char *bytes = malloc(fileSize + 1);
    size_t read = fread(bytes, 1, fileSize, file);
    fclose(file);
    size_t skip = read >= 3 && memcmp(bytes, "\xEF\xBB\xBF", 3) == 0 ? 3 : 0; /* BOM */
    char *text = Convert("UTF-16LE", "UTF-8", bytes + skip, read - skip, &size);
    free(bytes);
    if (!text)
        return E_FAIL;

    TextFilter *filter = calloc(1, sizeof(TextFilter));
    filter->vtbl = &TextFilterVtbl;
    filter->refs = 1;
    filter->text = (WCHAR *)text;
    filter->length = size / sizeof(WCHAR);
    *ppIUnk = filter;
    return S_OK;
}
