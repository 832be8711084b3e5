# Writes the three placeholder cursors (the art is missing): 32x32 monochrome .cur files,
# hot spot at the centre. Run: python3 make_cursors.py (in this folder).
import struct

def cur(name, pixels):
    # pixels: set of (x, y) drawn black with a white outline; all else transparent.
    size = 32
    white = {(x + dx, y + dy) for (x, y) in pixels for dx in (-1, 0, 1) for dy in (-1, 0, 1)} - pixels
    xor_rows, and_rows = [], []
    for y in reversed(range(size)):  # bottom-up rows
        xor_bits = and_bits = 0
        for x in range(size):
            bit = 1 << (31 - x)
            if (x, y) in pixels:
                pass                    # AND 0, XOR 0: black
            elif (x, y) in white:
                xor_bits |= bit         # AND 0, XOR 1: white
            else:
                and_bits |= bit         # AND 1, XOR 0: transparent
        xor_rows.append(struct.pack('>I', xor_bits))
        and_rows.append(struct.pack('>I', and_bits))
    header = struct.pack('<IiiHHIIiiII', 40, size, size * 2, 1, 1, 0, 0, 0, 0, 2, 0)
    palette = struct.pack('<II', 0x000000, 0xFFFFFF)
    image = header + palette + b''.join(xor_rows) + b''.join(and_rows)
    icondir = struct.pack('<HHH', 0, 2, 1)
    entry = struct.pack('<BBBBHHII', size, size, 2, 0, 16, 16, len(image), 6 + 16)
    with open(name, 'wb') as f:
        f.write(icondir + entry + image)

dot = {(x, y) for x in range(14, 19) for y in range(14, 19) if (x - 16) ** 2 + (y - 16) ** 2 <= 4}
square = {(x, y) for x in range(10, 23) for y in range(10, 23) if x in (10, 22) or y in (10, 22)}
bar = {(x, y) for x in range(15, 18) for y in range(9, 24)}
cur('Pencil.cur', dot)
cur('eraser.cur', square)
cur('highlighter.cur', bar)
