#!/usr/bin/env python3
"""Stand-in for the fiscal printer that DemoSF talks to, for trying the program and for its tests.

It listens on TCP (127.0.0.1) and, when a device name is given, on a pty linked under that name (e.g. /dev/ttyUSB9,
a name that Mono lists as a serial port; needs root). For each frame (STX, counter, '0', data, checksum, ETX) it
checks the checksum (sum of '0', the counter digits and the data bytes, mod 100): NAK when it is wrong, else ACK and
an answer frame STX, counter, '0', the received data, checksum, ETX. It prints what it receives and answers, and
stops on Ctrl-C or when killed, removing its link.
"""
import argparse
import os
import pty
import select
import signal
import socket
import sys
import tty

STX, ETX, ACK, NAK = 2, 3, 6, 21


def answer(frame):
    """The reply to the bytes between STX and ETX: counter (2), '0', data, checksum (2)."""
    body, checksum = frame[:-2], frame[-2:]
    if len(frame) < 5 or not checksum.isdigit() or sum(body) % 100 != int(checksum):
        return bytes([NAK])
    return bytes([ACK, STX]) + frame + bytes([ETX])


def serve(name, pending, data, send):
    """Adds data to what came on a link before; answers each whole frame."""
    pending += data
    while ETX in pending:
        end = pending.index(ETX)
        start = pending.rfind(STX, 0, end)
        if start >= 0:
            reply = answer(pending[start + 1:end])
            print("%s received %r, answered %r" % (name, pending[start:end + 1], reply), flush=True)
            send(reply)
        pending = pending[end + 1:]
    return pending


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=9100, help="TCP port on 127.0.0.1 (default 9100)")
    parser.add_argument("--serial", help="serial device name to link to a pty, e.g. /dev/ttyUSB9")
    args = parser.parse_args()
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))

    listener = socket.socket()
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(("127.0.0.1", args.port))
    listener.listen()
    links = {}  # socket or pty master -> (name, pending bytes)
    master = None
    if args.serial:
        master, slave = pty.openpty()
        tty.setraw(slave)
        if os.path.lexists(args.serial):
            os.remove(args.serial)
        os.symlink(os.ttyname(slave), args.serial)
        links[master] = (args.serial, b"")
    print("printer on 127.0.0.1:%d%s" % (args.port, " and " + args.serial if args.serial else ""), flush=True)
    try:
        while True:
            ready, _, _ = select.select([listener] + list(links), [], [])
            for link in ready:
                if link is listener:
                    client, peer = listener.accept()
                    links[client] = ("%s:%d" % peer, b"")
                    continue
                name, pending = links[link]
                if link == master:
                    data = os.read(master, 4096)
                    send = lambda reply: os.write(master, reply)
                else:
                    try:
                        data = link.recv(4096)
                    except ConnectionResetError:
                        data = b""
                    send = link.sendall
                    if not data:
                        link.close()
                        del links[link]
                        continue
                links[link] = (name, serve(name, pending, data, send))
    except KeyboardInterrupt:
        pass
    finally:
        if args.serial and os.path.islink(args.serial):
            os.remove(args.serial)


if __name__ == "__main__":
    main()
