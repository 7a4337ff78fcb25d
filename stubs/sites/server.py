#!/usr/bin/env python3
"""Stand-in for the hosts the comic downloader talks to and that can't be had here: its maker's
service (Config.Host: v.php, list1_6.php, log1_5.php, status.html, softwindow.php) and the seven
comic sites of SystemData.SiteList, with their picture servers.

It is an HTTP proxy: the program reaches it through its proxy setting (or http_proxy), asks for
absolute URLs, and this server answers by the requested host. Every page is built on each
request from the plain catalogue file (catalogue.json beside it, or --catalogue), in the shape
each site's analyser reads; pictures are small PNGs made per request. Received usage logs are
decoded and appended to received.log (or --log).

    python3 stubs/sites/server.py --port 8123
"""
import argparse
import base64
import json
import os
import struct
import sys
import time
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
ARGS = None
KEY = b"ComicDown"  # CryptHelper's key
PAGE_SIZE = 1       # comics per letter page, so that paging is walked


def crypt_encode(text):
    data = bytes(b ^ KEY[i % len(KEY)] for i, b in enumerate(text.encode("utf-8")))
    return base64.b64encode(data).decode("ascii")


def crypt_decode(text):
    data = base64.b64decode(text)
    return bytes(b ^ KEY[i % len(KEY)] for i, b in enumerate(data)).decode("utf-8")


def catalogue():
    with open(ARGS.catalogue, encoding="utf-8") as f:
        return json.load(f)


def comics_of(site):
    return [c for c in catalogue()["comics"] if c["site"] == site]


def find(site, cid):
    for c in comics_of(site):
        if c["id"] == cid:
            return c
    return None


def episode(comic, number):
    for e in comic["episodes"]:
        if e["number"] == int(number):
            return e
    return None


def letter(comic):
    return comic["pinyin"][0].upper()


def paged(items, page):
    """Items of one page (from 1) and whether a later page exists."""
    start = (page - 1) * PAGE_SIZE
    return items[start:start + PAGE_SIZE], start + PAGE_SIZE < len(items)


def png(seed):
    """A 16x16 PNG in a colour taken from seed."""
    colour = zlib.crc32(seed.encode("utf-8")).to_bytes(4, "big")[:3]
    raw = b"".join(b"\x00" + colour * 16 for _ in range(16))

    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", 16, 16, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def html(body, head=""):
    return "<html><head><meta charset=\"utf-8\">%s</head><body>%s</body></html>" % (head, body)


class NotFound(Exception):
    pass


# ---- the maker's service -------------------------------------------------------------------

def service(path, query, form):
    if path == "/v.php":
        crypt_decode(form["v"][0])  # the caller's key and version
        return crypt_encode("main:%s\nupdater:%s\n" % (catalogue()["version"], catalogue()["updater"]))
    if path == "/list1_6.php":
        page = int(form.get("p", ["0"])[0])
        sites = {s["name"]: s["url"] for s in catalogue()["sites"]}
        comics = catalogue()["comics"][page * 5:page * 5 + 5]
        return "".join("%s|||%s|||%s|||%s|||%s\r\n" % (c["site"], sites[c["site"]], c["name"], c["pinyin"], comic_url(c))
                       for c in comics)
    if path == "/log1_5.php":
        entries = crypt_decode(form["v"][0]).split("$$$")
        with open(ARGS.log, "a", encoding="utf-8") as f:
            for entry in entries:
                f.write(entry.replace("\r", " ").replace("\n", " ") + "\n")
        return "ok"
    if path == "/status.html":
        return "ok"
    if path == "/softwindow.php":
        return html("<div style='background:#%s'>版本 %s</div>" % (query.get("bgcolor", ["fff"])[0], query.get("version", [""])[0]))
    raise NotFound()


# ---- the sites -----------------------------------------------------------------------------

def comic_url(c):
    return {
        "漫点": "http://www.comicspot.net/comic/%s/",
        "笨狗漫画": "http://www.bengou.com/comic/%s/",
        "漫漫看": "http://www.manmankan.com/html/%s/",
        "Kukudm": "http://comic.kukudm.com/comiclist/%s/index.htm",
        "有妖气": "http://www.u17.com/comic/%s.html",
        "Veryim": "http://www.veryim.com/comic/%s/",
        "动漫屋": "http://www.dm5.com/manhua-%s/",
    }[c["site"]] % c["id"]


def cover(c):
    return "http://img.covers.example/%s.png" % c["id"]


def letter_list(site, key, page):
    """The comics under one letter (or all of them for "ALL"), one page of them."""
    items = [c for c in comics_of(site) if key.upper() in ("ALL", letter(c))]
    return paged(items, page)


def letters(site):
    return sorted({letter(c) for c in comics_of(site)})


def comicspot(parts, query):
    if parts == []:
        keys = "".join("<a class=\"key\" href=\"/list/%s/1/\">%s</a>" % (k, k) for k in letters("漫点"))
        return html("<div class=\"comicIndex\"><div class=\"pron\">%s</div></div>" % keys)
    if parts[0] == "list":
        key, page = parts[1], int(parts[2])
        items, more = letter_list("漫点", key, page)
        names = "".join("<div class=\"name\"><a href=\"/comic/%s/\">%s漫画</a></div>" % (c["id"], c["name"]) for c in items)
        turner = "<a href=\"/list/%s/%d/\">下页</a>" % (key, page + 1) if more else ""
        return html("<div id=\"List\">%s</div><div class=\"pageTurner\"><a href=\"/list/%s/1/\">首页</a>%s</div>" % (names, key, turner))
    c = find("漫点", parts[1])
    if len(parts) == 2:
        eps = "".join("<a href=\"/comic/%s/%d/\">%s %s</a>" % (c["id"], e["number"], c["name"], e["title"]) for e in c["episodes"])
        return html("<h3 id=\"Infos\"><span>%s</span><span>作者：<a href=\"#\">%s</a></span><span>类型</span><span>状态：<b>%s</b></span></h3>"
                    "<div id=\"Intro\"><div>%s</div></div><a id=\"CoverLink\" href=\"#\"><img src=\"/cover/%s.png\"></a><div id=\"Chapters\">%s</div>"
                    % (c["name"], c["author"], c["status"], c["intro"], c["id"], eps))
    e = episode(c, parts[2])
    return html("<script>var PAGE=1,IMGP1=\"http://img.comicspot.net/%s/%d/p001.png\",PAGES=%d;</script>" % (c["id"], e["number"], e["pages"]))


def bengou(parts, query):
    if parts == []:
        keys = "".join("<a href=\"http://www.bengou.com/folder/%s/1/\">%s</a>" % (k.lower(), k) for k in letters("笨狗漫画"))
        return html("<div class=\"letters\">%s</div>" % keys)
    if parts[0] == "folder":
        key, page = parts[1], int(parts[2])
        items, more = letter_list("笨狗漫画", key, page)
        names = "".join("<span class=\"allfloatleft\"><a href=\"/comic/%s/\">%s</a></span>" % (c["id"], c["name"]) for c in items)
        paging = "<a href=\"/folder/%s/%d/\">&gt;</a>" % (key, page + 1) if more else ""
        return html("<div class=\"reminderphototxt\">%s</div><div class=\"paging\"><span class=\"allpaging\">%s</span></div>" % (names, paging))
    c = find("笨狗漫画", parts[1])
    if len(parts) == 2:
        eps = "".join("<a href=\"/comic/%s/%d/\">%s%s</a>" % (c["id"], e["number"], c["name"], e["title"]) for e in c["episodes"])
        return html("<div class=\"recommendedpic\"><img src=\"%s\"></div><div class=\"sectioninfo\"><p>%s</p>"
                    "<p>作者：<span><a href=\"#\">%s</a></span></p><p>状态：<span><a href=\"#\">%s</a></span></p></div>"
                    "<div class=\"sectionabout\"><p>%s</p></div><div id=\"mhlist\">%s</div>"
                    % (cover(c), c["name"], c["author"], c["status"], c["intro"], eps))
    e = episode(c, parts[2])
    if len(parts) == 3:
        pages = ",".join("'p%d.html'" % i for i in range(1, e["pages"] + 1))
        return html("<script>var pictree = [%s];</script>" % pages)
    index = int(parts[3][1:].split(".")[0])
    return html("<img id=\"disp\" src=\"http://img.bengou.com/%s/%d/%03d.png\">" % (c["id"], e["number"], index))


def manmankan(parts, query, host):
    if host.startswith("manhua."):
        c = find("漫漫看", parts[1])
        e = episode(c, parts[2].split(".")[0])
        if "p" in query:
            index = int(query["p"][0])
            return html("<img alt=\"www.manmankan.com\" src=\"http://pic2.manmankan.com/%s/%d/%03d.png\">" % (c["id"], e["number"], index))
        options = "".join("<option value=\"%d\"></option>第%d页" % (i, i) for i in range(1, e["pages"] + 1))
        photos = ",".join("'/%s/%d/%03d.png'" % (c["id"], e["number"], i) for i in range(1, e["pages"] + 1))
        return html("<select>%s</select><script>var ArrayPhoto=new Array(%s);var PicServer=2;var now=0;</script>" % (options, photos))
    if parts == []:
        keys = "".join("<a href=\"/list/%s/\">%s</a>" % (k.lower(), k) for k in letters("漫漫看"))
        return html("<ul class=\"menuabc\">%s</ul>" % keys)
    if parts[0] == "list":
        key = parts[1]
        page = int(parts[2][len("list_p"):].split(".")[0]) if len(parts) > 2 else 1
        items, more = letter_list("漫漫看", key, page)
        names = "".join("<a href=\"/html/%s/\">%s</a>" % (c["id"], c["name"]) for c in items)
        paging = "<a href=\"list_p%d.html\">下一页</a>" % (page + 1) if more else ""
        return html(names + paging)
    c = find("漫漫看", parts[1])
    eps = "".join("<a href=\"http://manhua.manmankan.com/html/%s/%d.html\">%s%s</a>" % (c["id"], e["number"], c["name"], e["title"]) for e in c["episodes"])
    return html("<div class=\"comic_intro_left\"><img src=\"%s\"></div><div class=\"comic_intro_right\"><p>%s</p></div>"
                "<div class=\"comic_detail\">作者 :%s | 出版社 :无 | 语言 :中文 | %s</div><table class=\"list_bg_table\"><tr><td>%s</td></tr></table>"
                % (cover(c), c["intro"], c["author"], "未完待续" if c["status"] == "连载中" else c["status"], eps))


def kukudm(parts, query):
    if parts == []:
        keys = "".join("<a href=\"/comictype/%s_1.htm\">%s</a>" % (k, k) for k in letters("Kukudm"))
        return html(keys)
    if parts[0] == "comictype":
        key, page = parts[1].split(".")[0].split("_")
        items, more = letter_list("Kukudm", key, int(page))
        names = "".join("<a href=\"/comiclist/%s/index.htm\">%s</a>" % (c["id"], c["name"]) for c in items)
        paging = "<a href=\"/comictype/%s_%d.htm\">下一页</a>" % (key, int(page) + 1) if more else ""
        return html(names + paging)
    if parts[0] == "js2":
        return "if(server==1){m200911d='http://n.kukudm.com/';}\nif(server==2){m201001d='http://n2.kukudm.com/';}\n"
    c = find("Kukudm", parts[1])
    if parts[2] == "index.htm":
        eps = "".join("<dd><a href=\"/comiclist/%s/%d/1.htm\">%s %s</a></dd>" % (c["id"], e["number"], c["name"], e["title"]) for e in c["episodes"])
        return html("<table><tr><td><div id=\"ComicInfo\">%s</div></td></tr>\n<tr><td>漫画作者：%s | 漫画状态：%s</td></tr></table>"
                    "<img src=\"/xpic/%s.png\"><dl id=\"comiclistn\">%s</dl>" % (c["intro"], c["author"], c["status"], c["id"], eps))
    e = episode(c, parts[2])
    index = int(parts[3].split(".")[0])
    return html("<script src=\"/js2/server.js\"></script>共%d页<script>document.write(\"<img src='\"+m200911d+\"kuku/%s/%d/%03d.png'>\");</script>"
                % (e["pages"], c["id"], e["number"], index))


def u17(parts, query):
    if parts == []:
        return html("<div class=\"show_list\"></div>")
    if parts[0] == "comic_list":
        page = int(parts[1].split("_p")[-1].split(".")[0])
        items, more = paged(comics_of("有妖气"), page)
        names = "".join("<div class=\"comic_img\"><a class=\"img_name\" href=\"/comic/%s.html\">%s</a></div>" % (c["id"], c["name"]) for c in items)
        nxt = "<a href=\"/comic_list/le!_th99_gr99_ca99_ss99_ob0_m0_p%d.html\">%d</a>" % (page + 1, page + 1) if more else ""
        return html("<div class=\"show_list\">%s</div><div class=\"www_page\"><span class=\"current\">%d</span>%s</div>" % (names, page, nxt))
    if parts[0] == "comic":
        c = find("有妖气", parts[1].split(".")[0])
        eps = "".join("<li><a href=\"/chapter/%s%02d.html\">%s</a></li>" % (c["id"], e["number"], e["title"]) for e in c["episodes"])
        return html("<dl><dt class=\"comic_cover\"><a href=\"#\">大图</a><a href=\"#\"><img src=\"%s\"></a></dt>"
                    "<dd class=\"comic_info\"><div><span>作者</span><span><a href=\"#\">%s</a></span></div></dd>"
                    "<dd id=\"comic_description_panel\">%s</dd></dl>"
                    "<div class=\"comic_type\"><span>1</span><span>2</span><span>3</span><span>4</span><span>状态：%s</span></div>"
                    "<div class=\"comic_chapter_middle\"><ul>%s</ul></div>" % (cover(c), c["author"], c["intro"], c["status"], eps))
    if parts[0] == "chapter":
        c, e = u17_episode(parts[1].split(".")[0])
        options = "".join("<option value=\"%d\"></option>第%d页" % (i, i) for i in range(1, e["pages"] + 1))
        return html("<select id=\"comicShow\">%s</select>" % options)
    cid, index = parts[1].split(".")[0].split("_i")
    c, e = u17_episode(cid)
    tag = "<img src=\"http://img.u17i.com/%s/%d/%03d.png\" />" % (c["id"], e["number"], int(index))
    return html("<div class=\"comic_read_img\"><script>eee('%s')</script></div>" % base64.b64encode(tag.encode()).decode())


def u17_episode(cid):
    c = find("有妖气", cid[:-2])
    return c, episode(c, cid[-2:])


def veryim(parts, query):
    if parts == []:
        keys = "".join("<a href=\"/list/%s/1/\">%s</a>" % (k, k) for k in letters("Veryim"))
        return html("<div class=\"letter\">%s</div>" % keys)
    if parts[0] == "list":
        key, page = parts[1], int(parts[2])
        items, more = letter_list("Veryim", key, page)
        names = "".join("<div class=\"item\"><dl><dt><a class=\"comicname\" href=\"/comic/%s/\">%s</a></dt></dl></div>" % (c["id"], c["name"]) for c in items)
        nxt = "<a href=\"/list/%s/%d/\">%d</a>" % (key, page + 1, page + 1) if more else "<a href=\"/list/%s/%d/\">末页</a>" % (key, page)
        return html("%s<div class=\"pages\"><span class=\"current\">%d</span>%s</div>" % (names, page, nxt))
    c = find("Veryim", parts[1])
    if len(parts) == 2:
        eps = "".join("<li><a href=\"/comic/%s/%d.html\">%s</a></li>" % (c["id"], e["number"], e["title"]) for e in c["episodes"])
        return html("<div id=\"main\"><div id=\"comic\"><div class=\"cover\"><img src=\"%s\"><dl><dd>作者：<a href=\"#\">%s</a></dd>"
                    "<dd>类型</dd><dd>地区</dd><dd>更新</dd><dd>连载状态：%s</dd><dd><div class=\"summary\">%s</div></dd></dl></div>"
                    "<div id=\"volumes\"><ul>%s</ul></div></div></div>" % (cover(c), c["author"], c["status"], c["intro"], eps))
    e = episode(c, parts[2].split(".")[0])
    if "p" not in query:
        return html("<script>var pageCount = %d;</script>" % e["pages"])
    return html("<script>var l='%s';var cd='%d';var ex='.png';imgser='http://img2.veryim.com';var volumeDir = \"v\";</script>" % (c["id"], e["number"]))


def dm5(parts, query):
    if parts and parts[-1] == "showimagefun.ashx":
        cid, page = query["cid"][0], int(query["page"][0])
        return ("var d=(function(){var pix='http://cdn.dm5.com/%s';var pvalue=['/%03d.png','/%03d.png'];"
                "for(var i=0;i<pvalue.length;i++){pvalue[i]=pix+pvalue[i]+'?key=%s'}return pvalue})();" % (cid, page, page + 1, query["key"][0]))
    if parts == []:
        keys = "".join("<a href=\"/list/%s/p1/\">%s</a>" % (k.lower(), k) for k in letters("动漫屋"))
        return html("<div id=\"clist\">%s</div>" % keys)
    if parts[0] == "list":
        key, page = parts[1], int(parts[2][1:])
        items, more = letter_list("动漫屋", key, page)
        names = "".join("<a href=\"/manhua-%s/\">%s</a>" % (c["id"], c["name"]) for c in items)
        nxt = "<a href=\"/list/%s/p%d/\">下一页</a>" % (key, page + 1) if more else ""
        return html("<div class=\"innr3\">%s</div><div id=\"search_fy\">%s</div>" % (names, nxt))
    if parts[0].startswith("manhua-"):
        c = find("动漫屋", parts[0][len("manhua-"):])
        eps = "".join("<li><a href=\"/m%s%02d/\" title=\"%s %s\">%s</a></li>" % (c["id"], e["number"], c["name"], e["title"], e["title"]) for e in c["episodes"])
        return html("<div class=\"innr91\"><img src=\"%s\"></div><div class=\"innr92\">漫画状态：%s<br>漫画作者：%s<br>漫画类型：故事</div>"
                    "<div class=\"mhjj\">%s漫画简介%s</div><ul class=\"nr6\">%s</ul>" % (cover(c), c["status"], c["author"], c["name"], c["intro"], eps))
    cid = parts[0][1:].split("-")[0]
    c = find("动漫屋", cid[:-2])
    e = episode(c, cid[-2:])
    return html("<input id=\"dm5_key\" value=\"k%s\"><script>var DM5_CID=%s;var DM5_IMAGE_COUNT=%d;</script>" % (cid, cid, e["pages"]))


SITES = {
    "www.comicspot.net": comicspot,
    "www.bengou.com": bengou,
    "comic.kukudm.com": kukudm,
    "www.u17.com": u17,
    "www.veryim.com": veryim,
    "www.dm5.com": dm5,
}


def answer(host, path, query, form):
    if path.endswith(".png"):
        time.sleep(catalogue().get("image_delay", 0))  # seconds, to watch a download run
        return png(host + path), "image/png"
    if host == ARGS.service_host:
        return service(path, query, form), "text/html; charset=utf-8"
    parts = [p for p in path.split("/") if p]
    if host.endswith("manmankan.com"):
        return manmankan(parts, query, host), "text/html; charset=utf-8"
    if host in SITES:
        return SITES[host](parts, query), "text/html; charset=utf-8"
    raise NotFound()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.0"

    def do_GET(self, form=None):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "").split(":")[0]).lower()
        try:
            body, kind = answer(host, url.path or "/", parse_qs(url.query), form or {})
        except Exception as e:  # a page the catalogue doesn't have
            self.send_error(404, "%s: %s" % (type(e).__name__, e))
            return
        data = body if isinstance(body, bytes) else body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            data = b""
            while True:
                size = int(self.rfile.readline().strip().split(b";")[0], 16)
                if size == 0:
                    self.rfile.readline()
                    break
                data += self.rfile.read(size)
                self.rfile.readline()
        else:
            data = self.rfile.read(int(self.headers.get("Content-Length", "0")))
        self.do_GET(parse_qs(data.decode("ascii")))

    do_post = do_POST  # the program's WebClient calls say "post"

    def log_message(self, fmt, *args):
        if ARGS.verbose:
            sys.stderr.write("%s\n" % (fmt % args))


def main():
    global ARGS
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8123)
    parser.add_argument("--catalogue", default=os.path.join(HERE, "catalogue.json"))
    parser.add_argument("--log", default=os.path.join(HERE, "received.log"))
    parser.add_argument("--service-host", default="comic.calretro.example")
    parser.add_argument("--verbose", action="store_true")
    ARGS = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", ARGS.port), Handler)
    print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
