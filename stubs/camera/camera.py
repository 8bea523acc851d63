#!/usr/bin/python3
# Camera stand-in: a plain network camera for WiseDetector to connect to, written from the
# requests FensafenDevice sends. It answers the SunapiURL paths over HTTP (basic authentication
# with the given user and password) from its own small state of channels and video profiles, and
# serves each profile as a live RTSP stream (GStreamer RTSP server, 1920x1080 H.264 test picture).
import argparse
import base64
import json
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

import gi
gi.require_version('Gst', '1.0')
gi.require_version('GstRtspServer', '1.0')
from gi.repository import Gst, GstRtspServer, GLib

COLOURS = [0xffffffff, 0xffff4040, 0xff40ff40, 0xff4040ff]


class Stream(GstRtspServer.RTSPMediaFactory):
    """A live test picture for one profile, at the profile's current size and rate."""

    def __init__(self, channel, profile):
        super().__init__()
        self.channel = channel
        self.profile = profile

    def do_create_element(self, url):
        width, height = self.profile['Resolution'].split('x')
        return Gst.parse_launch(
            'videotestsrc is-live=true pattern=ball foreground-color=%d ! '
            'video/x-raw,width=%s,height=%s,framerate=%d/1 ! '
            'textoverlay text="CH %d" valignment=top halignment=left font-desc="Sans 40" ! '
            'x264enc tune=zerolatency speed-preset=ultrafast key-int-max=%d ! rtph264pay name=pay0 pt=96'
            % (COLOURS[self.channel % 4], width, height, self.profile['FrameRate'], self.channel + 1,
               self.profile['FrameRate']))


class Camera:
    def __init__(self, args):
        self.args = args
        self.lock = threading.Lock()
        self.channels = [{} for _ in range(args.channels)]
        self.rtsp = GstRtspServer.RTSPServer(address=args.host, service=str(args.rtsp_port))
        for channel in range(args.channels):
            self.add(channel, 'MJPEG', 'MJPEG', '1920x1080', 30)
            self.add(channel, 'H.264', 'H264', '1920x1080', 30)

    def add(self, channel, name, encoding, resolution, rate):
        profiles = self.channels[channel]
        number = max(profiles, default=0) + 1
        profiles[number] = {'Name': name, 'EncodingType': encoding, 'Resolution': resolution, 'FrameRate': rate}
        self.rtsp.get_mount_points().add_factory(self.path(channel, number), Stream(channel, profiles[number]))
        return number

    def path(self, channel, number):
        return '/ch%d/profile%d' % (channel, number)

    def answer(self, path, query):
        """The body for a request, or None when the path is not one the camera knows."""
        q = {k: v[0] for k, v in query.items()}
        if path == '/init-cgi/pw_init.cgi':
            return json.dumps({'Status': 'Ready'})
        if path == '/stw-cgi/system.cgi':
            return json.dumps({'Model': 'Camera stand-in', 'MACAddress': self.args.mac, 'Channels': self.args.channels})
        if path == '/stw-cgi/attributes.cgi':
            return json.dumps({'MaxChannel': self.args.channels})
        if path == '/opensdk/WiseAI/configuration/capability':
            return json.dumps({'WiseDetector': True, 'MaxChannel': self.args.channels})
        if path != '/stw-cgi/media.cgi':
            return None
        try:
            channel = int(q['Channel'])
            profiles = self.channels[channel]
            action = q['action']
        except (KeyError, ValueError, IndexError):
            return 'NG\nInvalid Channel'
        with self.lock:
            if q.get('msubmenu') == 'videoprofile' and action == 'view':
                return json.dumps({n: {k: p[k] for k in ('Name', 'Resolution', 'FrameRate')} for n, p in profiles.items()})
            if q.get('msubmenu') == 'videoprofile' and action == 'add':
                if len(profiles) >= self.args.max_profiles:
                    return 'NG\nList Full'
                return 'Profile=%d' % self.add(channel, q['Name'], q['EncodingType'], q['Resolution'], int(q['FrameRate']))
            number = int(q.get('Profile', 0))
            if number not in profiles:
                return 'NG\nInvalid Profile'
            if q.get('msubmenu') == 'videoprofile' and action == 'update':
                profiles[number]['FrameRate'] = int(q['FrameRate'])
                return 'OK'
            if q.get('msubmenu') == 'streamuri':
                return json.dumps({'URL': 'rtsp://%s:%d%s' % (self.args.host, self.args.rtsp_port, self.path(channel, number))})
        return None


def handler(camera):
    secret = 'Basic ' + base64.b64encode(('%s:%s' % (camera.args.user, camera.args.password)).encode()).decode()

    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            if self.headers.get('Authorization') != secret:
                self.send_response(401)
                self.send_header('WWW-Authenticate', 'Basic realm="camera"')
                self.send_header('Content-Length', '0')
                self.end_headers()
                return
            url = urlparse(self.path)
            body = camera.answer(url.path, parse_qs(url.query))
            self.send_response(404 if body is None else 200)
            data = (body or 'Not Found').encode()
            self.send_header('Content-Type', 'text/plain')
            self.send_header('Content-Length', str(len(data)))
            self.end_headers()
            self.wfile.write(data)

    return Handler


def main():
    parser = argparse.ArgumentParser(description='Camera stand-in for WiseDetector')
    parser.add_argument('--host', required=True)
    parser.add_argument('--http-port', type=int, required=True)
    parser.add_argument('--rtsp-port', type=int, required=True)
    parser.add_argument('--user', default='admin')
    parser.add_argument('--password', required=True)
    parser.add_argument('--mac', default='')
    parser.add_argument('--channels', type=int, default=4)
    parser.add_argument('--max-profiles', type=int, default=10)
    args = parser.parse_args()
    Gst.init(None)
    camera = Camera(args)
    camera.rtsp.attach(None)
    http = ThreadingHTTPServer((args.host, args.http_port), handler(camera))
    threading.Thread(target=http.serve_forever, daemon=True).start()
    print('camera stand-in: http://%s:%d rtsp://%s:%d' % (args.host, args.http_port, args.host, args.rtsp_port), flush=True)
    GLib.MainLoop().run()


if __name__ == '__main__':
    main()
